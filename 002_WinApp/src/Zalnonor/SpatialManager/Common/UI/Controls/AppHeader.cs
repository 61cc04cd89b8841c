/*
 * Draws a banner control for dialog headers: a window-coloured background, an optional section
 * image at the right and a separator line along the bottom. Setting AppName or SectionImage stores
 * the value and invalidates the control. The next OnPaint then picks the image through
 * GetSectionImage.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// The banner at the top of the program's dialogs: the application and the section it belongs to.
    /// </summary>
    public class AppHeader : UserControl
    {
        private ApplicationNames appName;
        private SectionImageType sectionImage;

        /// <summary>
        /// Each value except None maps to one image resource in GetSectionImage.
        /// </summary>
        public enum SectionImageType
        {
            None,
            Buffer,
            FeatureTool,
            InfluenceAreas,
            SM_GeocodeAll,
            SpatialSearch
        }

        public AppHeader()
        {
            this.BackColor = SystemColors.Window;
        }

        public ApplicationNames AppName
        {
            get
            {
                return this.appName;
            }
            set
            {
                this.appName = value;
                // Invalidate queues a repaint, so the banner reflects the new value.
                this.Invalidate();
            }
        }

        public SectionImageType SectionImage
        {
            get
            {
                return this.sectionImage;
            }
            set
            {
                this.sectionImage = value;
                this.Invalidate();
            }
        }

        private Image GetSectionImage()
        {
            switch (this.sectionImage)
            {
                case SectionImageType.Buffer:
                    return Resources.buffer;
                case SectionImageType.FeatureTool:
                    return Resources.Options;
                case SectionImageType.InfluenceAreas:
                    return Resources.influenceAreas;
                case SectionImageType.SM_GeocodeAll:
                    return Resources.Geocoding_reverse16;
                case SectionImageType.SpatialSearch:
                    return Resources.SpatialQuery;
            }
            // None, and any value not listed above, returns null, and OnPaint then draws only the
            // line.
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The section picture sits at the right end of the banner, the line below separates it
            // from the dialog.
            Image image = this.GetSectionImage();
            if (image != null)
            {
                // The image is right-aligned 4 pixels from the edge and centred vertically with
                // integer division. For example, in a 300 by 40 banner a 16 by 16 image is drawn
                // at x 280, y 12.
                e.Graphics.DrawImage(image, this.Width - image.Width - 4, (this.Height - image.Height) / 2);
            }
            // Drawn at Height - 1, the last pixel row inside the control.
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, this.Height - 1, this.Width, this.Height - 1);
        }
    }
}
