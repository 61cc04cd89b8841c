// Stand-in for the vendor's common library (Zalnonor.Common): tree node with a font style.
using System.Drawing;
using System.Windows.Forms;

namespace Zalnonor.Common.UI.Controls
{
    public class OcTreeNode : TreeNode
    {
        private int fontStyle;

        public OcTreeNode(string text)
            : base(text)
        {
        }

        /// <summary>
        /// Style of the node's font, as the bits of <see cref="System.Drawing.FontStyle"/> (1 bold,
        /// 2 italic, ...); it applies to the tree's font.
        /// </summary>
        public int FontStyle
        {
            get
            {
                return this.fontStyle;
            }
            set
            {
                this.fontStyle = value;
                Font baseFont = this.TreeView != null ? this.TreeView.Font : Control.DefaultFont;
                this.NodeFont = new Font(baseFont, (System.Drawing.FontStyle)value);
            }
        }
    }
}
