/*
 * Stores tip strings by id and flattens them into a list on request.
 */
using System.Collections.Generic;
using Rennelor;
using Rennelor.Tools;

namespace CMS
{
    public class TipData : Dictionary<string, Tips>
    {
        /// <summary>
        /// Builds a fresh list with one entry per key, in dictionary enumeration order; an empty
        /// dictionary yields an empty list.
        /// </summary>
        public List<string> GetTips()
        {
            List<string> tips = new List<string>();

            foreach (string key in Keys)
            {
                tips.Add(this[key].Tip);
            }

            return tips;
        }
    }

	[CMSKey("tips")]
	public class Tips : CMSDataGroup
	{
		[CMSField("tip")]
		public string Tip { get; private set; }
    }
}
