/*
 * Shows one potion ingredient with a quantity indicator and particles, dimming it when it is
 * unknown or out of stock. Init creates a hidden copy of the ingredient sprite, used only for the
 * fly-to-potion animation. The first Init of any instance also creates a material with the overlay
 * shader, which Update keeps applied to the copy. AnimateToPotion spends one unit, then tweens the
 * copy along a curved path to the target while fading it in white, and hides it and calls back
 * when done. Ghost and UnGhost temporarily override the appearance while another potion is brewed.
 */
using System;
using UnityEngine;

namespace Unicorn.Scenes.CaseHub
{
    internal class PotionBrewingIngredientUi : MonoBehaviour
    {
        public int Quantity { get { return _ingredientInfo._count; } }

        [SerializeField] private tk2dBaseSprite IngredientSprite;
        [SerializeField] private PotionBrewingQuantity QuantityIndicator;
        [SerializeField] private Shader BlendVertexColorOverlayShader;

        /// <summary>
        /// IngredientInfo is a struct, so this is a copy: Spend changes only this component's
        /// count, not the array the caller holds.
        /// </summary>
        private PotionBrewingPopupUi.IngredientInfo _ingredientInfo;
        private bool _known;
        private tk2dBaseSprite _animationSprite;
        private Renderer _animationSpriteRenderer;
        private ParticleSystem[] _activeParticles;
        /// <summary>
        /// Static, so every ingredient on screen shares one overlay material.
        /// </summary>
        private static Material _sAnimationSpriteMaterial;

        private void Update()
        {
            // Re-assigns the overlay material whenever the renderer's shared material differs, so
            // the animation copy keeps the overlay shader. Init must run before the first Update,
            // because it sets the renderer.
            if(_animationSpriteRenderer.sharedMaterial != _sAnimationSpriteMaterial)
            {
                _animationSpriteRenderer.material = _sAnimationSpriteMaterial;
            }
        }

        public void Init(PotionBrewingPopupUi.IngredientInfo ingredientInfo, bool known, tk2dSpriteCollectionData sprites)
        {
            // The animation copy is made only once per component; passing false keeps its local
            // transform equal to the original's under the same parent.
            if(_animationSprite == null)
            {
                _animationSprite = Instantiate(IngredientSprite);
                _animationSprite.name = "AnimationIngredient";
                _animationSprite.gameObject.transform.SetParent(IngredientSprite.transform.parent, false);
                _animationSpriteRenderer = _animationSprite.GetComponent<Renderer>();
                _animationSprite.gameObject.SetActive(false);
            }

            _ingredientInfo = ingredientInfo;
            _known = known;
            IngredientSprite.SetSprite(sprites, ingredientInfo._ingredient.SpriteID);
            _animationSprite.SetSprite(sprites, ingredientInfo._ingredient.SpriteID);
            
            // Created from the first instance's sprite material, and reused by later instances as
            // they are.
            if(_sAnimationSpriteMaterial == null)
            {
                tk2dSpriteDefinition firstSpriteDef = _animationSprite.GetCurrentSpriteDef();
                _sAnimationSpriteMaterial = Instantiate(firstSpriteDef.material);
                _sAnimationSpriteMaterial.shader = BlendVertexColorOverlayShader;
            }

            // Includes inactive children, so particles that start disabled are still started and
            // stopped here.
            _activeParticles = GetComponentsInChildren<ParticleSystem>(true);
            QuantityIndicator.SetQuantity(_ingredientInfo._count);
            UpdateUi();
        }

        private void UpdateUi()
        {
            bool ingredientGhosted = false;
            // Unknown ingredients hide their quantity indicator and are always ghosted.
            QuantityIndicator.gameObject.SetActive(_known);

            if (_known)
            {
                QuantityIndicator.SetQuantity(_ingredientInfo._count);
                // A known ingredient with count 0 is ghosted, giving colour (0, 1, 1, 0.5) with
                // its particles stopped; with count 2 it shows white at full alpha with its
                // particles playing.
                ingredientGhosted = (_ingredientInfo._count < 1);
            }
            else
            {
                ingredientGhosted = true;
            }

            float colourR = !ingredientGhosted ? 1.0f : 0.0f;
            float alpha = !ingredientGhosted ? 1.0f : 0.5f;

            for (int i = 0; i < _activeParticles.Length; i++)
            {
                if (ingredientGhosted)
                {
                    _activeParticles[i].Stop();
                }
                else
                {
                    _activeParticles[i].Play();
                }
            }

            IngredientSprite.color = new Color(colourR, 1.0f, 1.0f, alpha);
        }

        public void AnimateToPotion(Vector3 toPosition, Action onComplete)
        {
            // Spending first updates the count and ghosting before the flying copy appears.
            Spend();
            
            _animationSprite.transform.position = IngredientSprite.transform.position;
            _animationSprite.color = GetWhiteOutColor(0.0f);
            _animationSprite.gameObject.SetActive(true);
            
            // move towards the potion

            Vector3 fromPosition = _animationSprite.transform.position;

            // Matching z keeps the path in the sprite's plane, so the distance and sideways offset
            // are purely in XY.
            toPosition.z = fromPosition.z;

            Vector3 dirTowardsTarget = (toPosition - fromPosition).normalized;

            float distToTarget = Vector3.Distance(fromPosition, toPosition);
            Vector3 crossDirVector = Vector3.Cross(dirTowardsTarget, Vector3.back);
            // Crossing with Vector3.back gives the in-plane perpendicular. Both control points
            // shift by a quarter of the distance (4 units apart gives a 1-unit bulge), so the
            // sprite arcs to one side of the straight line.
            Vector3 bezierBounce = crossDirVector * (distToTarget * 0.25f);

            var bezierPointOne = fromPosition + bezierBounce;
            var bezierPointTwo = toPosition + bezierBounce;

            var trailBezierPath = new LTBezierPath(new Vector3[] { fromPosition, bezierPointTwo, bezierPointOne, toPosition });

            // A single 0 to 1 value over 0.5 seconds, eased in and out, drives both the point on
            // the curve and the whiteness alpha.
            LeanTween.value(gameObject, 0f, 1f, 0.5f)
                .setOnUpdate((float value) =>
                            {
                                _animationSprite.transform.position = trailBezierPath.point(value);
                                _animationSprite.color = GetWhiteOutColor(value);
                            })
                .setOnComplete(() =>
                                {
                                    _animationSprite.gameObject.SetActive(false);

                                    if (onComplete != null)
                                    {
                                        onComplete();
                                    }

                                })

                .setEase(LeanTweenType.easeInOutCubic);
        }

        private Color GetWhiteOutColor(float ratio)
        {
            // Pure white with alpha equal to the ratio clamped to 0 to 1, so the copy starts
            // invisible and ends fully opaque.
            return new Color(1, 1, 1, Mathf.Clamp01(ratio));
        }

        private void Spend()
        {
            _ingredientInfo._count -= 1;
            UpdateUi();
        }

        public void GhostIngredientAppearance()
        {
            // Changes only the visuals; _known and the count are untouched, so UnGhost or UpdateUi
            // can restore the real state.
            IngredientSprite.color = new Color(0, 1, 1, 0.5f);

            for(int i = 0; i < _activeParticles.Length; i++)
            {
                _activeParticles[i].Stop();
            }
        }

        public void UnGhostIngredientAppearance()
        {
            // An unknown or empty ingredient stays ghosted, matching what UpdateUi would show.
            if (_known && _ingredientInfo._count > 0)
            {
                IngredientSprite.color = new Color(1, 1, 1, 1);

                for (int i = 0; i < _activeParticles.Length; i++)
                {
                    _activeParticles[i].Play();
                }
            }
        }

        /// <summary>
        /// Lets the popup refresh knowledge without reassigning the ingredient data; the count
        /// still comes from this component's own copy.
        /// </summary>
        public void RefreshAppearance(bool known)
        {
            _known = known;
            QuantityIndicator.SetQuantity(_ingredientInfo._count);
            UpdateUi();
        }
    }
}
