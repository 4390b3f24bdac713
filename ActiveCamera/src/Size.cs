/*
 * A mutable integer width and height pair, set through the constructor or fields.
 */
namespace ActiveCamera {
	public struct Size {
		public int w;
		public int h;

		public Size(int w, int h) {
			this.w = w;
			this.h = h;
		}
	}
}
