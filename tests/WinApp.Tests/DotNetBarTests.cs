using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Xunit;

/// <summary>The ribbon of the DotNetBar stand-in, built the way MainForm's designer builds it.</summary>
public class DotNetBarTests
{
    [Fact]
    public void RibbonButtonClickReachesItsHandler()
    {
        using (Office2007RibbonForm form = new Office2007RibbonForm())
        {
            RibbonControl ribbon = new RibbonControl();
            RibbonPanel panel = new RibbonPanel();
            RibbonBar ribbonBar = new RibbonBar();
            RibbonTabItem tab = new RibbonTabItem();
            ButtonItem button = new ButtonItem();
            button.Name = "buttonItem1";
            button.Text = "#1";
            ribbonBar.Items.AddRange(new BaseItem[] { button });
            panel.Controls.Add(ribbonBar);
            ribbon.Controls.Add(panel);
            tab.Panel = panel;
            ribbon.Items.AddRange(new BaseItem[] { tab });
            form.Controls.Add(ribbon);
            int clicks = 0;
            button.Click += (s, e) => clicks++;
            form.Show();
            Application.DoEvents();

            ToolStripItem shown = MainFormTests.FindItem(form, "buttonItem1");
            Assert.NotNull(shown);
            Assert.True(shown.Visible);
            shown.PerformClick();
            Assert.Equal(1, clicks);

            // A disabled button shows as disabled and its click no longer reaches the handler.
            button.Enabled = false;
            shown.PerformClick();
            Assert.False(shown.Enabled);
            Assert.Equal(1, clicks);
        }
    }
}
