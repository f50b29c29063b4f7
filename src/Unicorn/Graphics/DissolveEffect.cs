using UnityEngine;

namespace Unicorn.Graphics
{
	/// <summary>
	/// draws a dissolve effect on the attached renderer
	/// </summary>
	public class DissolveEffect : MonoBehaviour
	{
		/// <summary>
		/// The speed to scroll thresholded texture.
		/// </summary>
		[SerializeField]
		private Vector2 Speed = new Vector2(-0.1f, -0.15f);

		/// <summary>
		/// Per-instance copy so scrolling the mask does not change every renderer sharing the
		/// original material.
		/// </summary>
		private Material _material;
		private Vector2  _scale;
		private Vector2  _offset;

		void Awake()
		{
			Renderer _renderer = GetComponent<Renderer>();
			// instantiate a new material from original material to avoid changing original material settings
			_material = new Material(_renderer.sharedMaterial);
			_renderer.material = _material;

			if (_material.HasProperty("_MaskTex"))
			{
				Texture thresholdTexture = _material.GetTexture("_MaskTex");
				// Tiles the mask once per texture size across the screen. Example: a 1920 wide
				// screen with a 256 wide mask gives a scale of 7.5. Without _MaskTex the scale
				// stays zero, which collapses the matrix built in Update.
				_scale = new Vector2((float)Screen.width / thresholdTexture.width, (float)Screen.height / thresholdTexture.height);
			}

			if (_material.HasProperty("_MaskTransform"))
			{
				// Starts from an untransformed mask until the first Update.
				_material.SetMatrix("_MaskTransform", Matrix4x4.identity);
			}
		}

		void OnDestroy()
		{
			// The material was created here, so it must be destroyed here or it leaks.
			DestroyImmediate(_material);
		}

		void Update()
		{
			// The offset keeps growing; the shader is expected to wrap it by tiling.
			_offset = _offset + Speed * Time.deltaTime;
			Matrix4x4 mat = Matrix4x4.TRS(new Vector3(_offset.x, _offset.y, 0), Quaternion.identity, _scale);
			_material.SetMatrix("_MaskTransform", mat);
		}
	}
}
