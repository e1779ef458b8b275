/*
 * Shows five numbered radio buttons above a comment box, with the fifth checked at first, and an
 * OK button that closes the form with DialogResult.OK and sets Rating.
 */
using System.Linq;
using System.Windows.Forms;

namespace Tallenex.Revit.RatingControl
{
    /// <summary>Asks the user to rate the add-in: one to five stars and a comment; OK gives the rating.</summary>
    public class FormRate : Form
    {
        public int Rating { get; private set; }
        public string Comment => textBoxComment.Text;

        private readonly RadioButton[] stars = new RadioButton[5];
        private readonly TextBox textBoxComment = new TextBox { Name = "textBoxComment", Multiline = true, Dock = DockStyle.Fill };

        public FormRate()
        {
            Name = "FormRate";
            Text = "Rate";
            FlowLayoutPanel starsPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            for (int i = 0; i < 5; i++)
            {
                // All five sit in one panel, so checking one unchecks the others.
                stars[i] = new RadioButton { Name = "radioButtonStar" + (i + 1), Text = (i + 1).ToString(), AutoSize = true, Checked = i == 4 };
                starsPanel.Controls.Add(stars[i]);
            }
            Button ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // Rating is the checked button's position plus one (the third gives 3), or 0 when none
            // is checked; it stays 0 if the form closes without OK.
            ok.Click += (s, e) => Rating = stars.Count(r => r.Checked) == 0 ? 0 : System.Array.FindIndex(stars, r => r.Checked) + 1;
            // The filling comment box is added first, so the top panel and the bottom button take
            // their edges before it fills the rest.
            Controls.Add(textBoxComment);
            Controls.Add(starsPanel);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
