/*
 * Lists four attachment kinds as one enum with lowercase member names.
 */
namespace Spine {
	public enum AttachmentType {
		region,
		boundingbox,
		mesh,
		skinnedmesh
	}
}
