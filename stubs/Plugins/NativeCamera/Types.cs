// Stand-in for the maker's native camera plug-in (NativeCamera.Size, NativeCamera.Point): plain int pairs.
namespace NativeCamera {
	public struct Size {
		public int w, h;

		public Size(int w, int h) {
			this.w = w;
			this.h = h;
		}
	}

	public struct Point {
		public int x, y;

		public Point(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}
}
