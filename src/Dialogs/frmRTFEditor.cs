/*
 * Rich text dialog: a RichTextBox under a tool bar whose Bold, Italic and Underline buttons toggle
 * that style on the selection. RtfText stores the text it is given and loads it into the box, and
 * the Load handler loads that stored text again. Reading RtfText returns the box's current RTF,
 * edits included. The caller supplies the button images through SetImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataReports.Design
{
    /// <summary>The built-in rich text editor: a RichTextBox with Bold, Italic and Underline on a tool bar.</summary>
    public class frmRTFEditor : Form, IRTFEditorDialog
    {
        #region Member Variables
        private ToolBar _ToolBar_pm;
        private RichTextBox _RichText_pm;
        private string _Rtf_pm;
        #endregion

        public frmRTFEditor()
        {
            DialogLayout_zm.Setup(this, "Rich Text", 500, 360);
            // Enter belongs to the text, not to the OK button.
            AcceptButton = null;

            _ToolBar_pm = new ToolBar();
            _ToolBar_pm.Appearance = ToolBarAppearance.Flat;
            _ToolBar_pm.TextAlign = ToolBarTextAlign.Right;
            // Each button carries its FontStyle in Tag, which the click handler reads to know
            // which style to toggle.
            _ToolBar_pm.Buttons.AddRange(new ToolBarButton[] {
                NewButton_pm("B", "Bold", 11, FontStyle.Bold),
                NewButton_pm("I", "Italic", 12, FontStyle.Italic),
                NewButton_pm("U", "Underline", 13, FontStyle.Underline) });
            _ToolBar_pm.ButtonClick += new ToolBarButtonClickEventHandler(OnButtonClick_pm);

            _RichText_pm = new RichTextBox();
            _RichText_pm.SetBounds(10, 40, 480, 275);
            _RichText_pm.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Keeps the selection visible while a tool bar button has focus.
            _RichText_pm.HideSelection = false;

            Controls.AddRange(new Control[] { _RichText_pm, _ToolBar_pm });
            Load += new EventHandler(OnLoad_pm);
        }

        /// <summary>Gives the tool bar the caller's images (indexes 11, 12 and 13 are Bold, Italic and Underline).</summary>
        public void SetImage(ref ImageList images)
        {
            _ToolBar_pm.ImageList = images;
        }

        #region IRTFEditorDialog
        public string RtfText
        {
            get { return _RichText_pm.Rtf; }
            set
            {
                // Kept so the Load handler can apply the same text again.
                _Rtf_pm = value;
                // Null or empty clears the box rather than being parsed as RTF.
                if (string.IsNullOrEmpty(value))
                {
                    _RichText_pm.Clear();
                }
                else
                {
                    _RichText_pm.Rtf = value;
                }
            }
        }

        public DialogResult ShowDialogEx()
        {
            return ShowDialog();
        }
        #endregion

        #region Private Methods
        private ToolBarButton NewButton_pm(string text_pm, string toolTip_pm, int imageIndex_pm, FontStyle style_pm)
        {
            ToolBarButton button_pm = new ToolBarButton(text_pm);
            button_pm.ToolTipText = toolTip_pm;
            button_pm.ImageIndex = imageIndex_pm;
            button_pm.Tag = style_pm;
            return button_pm;
        }
        #endregion

        #region Event Handlers
        /// <summary>Mono drops the formatting given before the form's handle exists, so the text is given again here.</summary>
        private void OnLoad_pm(object sender_pm, EventArgs e)
        {
            RtfText = _Rtf_pm;
        }

        private void OnButtonClick_pm(object sender_pm, ToolBarButtonClickEventArgs e)
        {
            // SelectionFont is null when the selection spans more than one font, so the box's own
            // font is used as the base.
            Font font_pm = _RichText_pm.SelectionFont == null ? _RichText_pm.Font : _RichText_pm.SelectionFont;
            // XOR flips only the clicked style. Bold|Italic with Bold clicked gives Italic, and
            // Italic with Bold clicked gives Bold|Italic.
            _RichText_pm.SelectionFont = new Font(font_pm, font_pm.Style ^ (FontStyle)e.Button.Tag);
            // Returns focus to the text after the tool bar click.
            _RichText_pm.Focus();
        }
        #endregion
    }
}
