using TMPro;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
	/// <summary>
	/// The header of the case screens: the case number and the case's star count.
	/// </summary>
	public class CommonHeader : MonoBehaviour
	{
		public enum CaseNumFormat
		{
			HashPadded
		}

		[SerializeField] TextMeshPro CaseNumberText;
		[SerializeField] TextMeshPro StarCountText;

		/// <summary>
		/// HashPadded, the one format, shows 3 as "#03".
		/// </summary>
		public void InitCaseNumber(int caseNumber, CaseNumFormat format)
		{
			CaseNumberText.text = "#" + caseNumber.ToString("00");
		}

		public void InitStarCount(int starCount)
		{
			StarCountText.text = starCount.ToString();
		}
	}
}
