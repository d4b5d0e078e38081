/*
 * Plain data holder for a range: unsigned from, to and size fields.
 */
using System.Windows.Forms;

namespace PhotoAnalyzer {
    public class Content_Range {
        public uint from;
        public uint to;
        public uint size;
    }
}
