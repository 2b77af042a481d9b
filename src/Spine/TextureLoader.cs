using System;
using UnityEngine;

namespace Spine {
	/// <summary>
	/// The declaration order fixes the numeric values: MirroredRepeat 0, ClampToEdge 1, Repeat 2.
	/// </summary>
	public enum TextureWrap {
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}

	/// <summary>
	/// Loads atlas page textures.
	/// </summary>
	public interface TextureLoader {
		/// <summary>
		/// Load the texture at the specified path.
		/// </summary>
		/// <param name="page"> The atlas page.</param>
		/// <param name="path"> An image file.</param>
		void Load (AtlasPage page, String path);

		/// <summary>
		/// Unload the rendering object stored in AtlasPage.rendererObject for the specified atlas page.
		/// </summary>
		void Unload (object texture);
	}
}
