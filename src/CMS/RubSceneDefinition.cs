/*
 * Describes one rubbing scene as an asset-bundle definition. It holds the rubbing mode, a pixel
 * reduction factor, the names of the brush texture and of the follow-finger and blast effects, the
 * rub sound type (Dry when omitted) and the swipe opacity, and says where a placeholder bundle is
 * found.
 */
using Rennelor;
using Rennelor.Tools;
namespace CMS
{
	[CMSKey("rub_scene_definition")]
    public class RubSceneDefinition : AssetBundleDefinition
	{
		[CMSField("rub_type")]
        public RubTypes RubType;

        [CMSField("pixel_reduction_factor")]
        public int PixelReductionFactor;

		[CMSField("paintbrush_texture_name")]
		public string PaintbrushTextureName;
		
		[CMSField("rub_spell_follow_finger_fx_name")]
		public string MagicFollowFingerFXName;

		[CMSField("substance_clean_follow_finger_fx_name")]
		public string SubstanceFollowFingerFXName;

		[CMSField("substance_blast_fx_name")]
		public string SubstanceBlastFXName;

		[CMSDefault(RubScene.RubSfxType.Dry)]
		[CMSField("substance_rub_sound_fx_type")]
		public RubScene.RubSfxType SubstanceRubSoundFXType;

		[CMSField("swipe_opacity_percentage")]
		public int SwipeOpacityPercentage;

        public enum RubTypes
        {
            Off = 0,
            On = 1
        }

        /// <summary>
        /// Supplies the placeholder bundle URI from the shared CMS data entry keyed
        /// placeholder_rubbing, reached through the MainController singleton.
        /// </summary>
        protected override string GetPlaceholderUri()
        {
            return MainController.Instance.CMSData.PlaceholderBundlesData["placeholder_rubbing"].GetAssetBundleUri();
        }
	}
}
