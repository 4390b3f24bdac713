/*
 * A mutable pair of integer coordinates, x and y, as public fields.
 */
namespace ActiveCamera {
	public struct Point {
		public int x;
		public int y;

		public Point(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}
}
