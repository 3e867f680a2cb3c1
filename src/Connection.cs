/*
 * Pairs two points, p1 and p2, with no behaviour of its own.
 */
using System.Drawing;

namespace StarDefender {
	class Connection {
		public Point p1;
		public Point p2;
		public Connection()
		{
		}
	}
}
