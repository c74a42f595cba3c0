/*
 * Draws a channel's home screen into one picture and turns clicks on it into menu changes. The
 * constructor computes the tile rectangles once; DrawFormElements paints into them and
 * GeneralTemplate_MouseDown hit-tests the same rectangles, so drawing and clicking always agree. A
 * click stores what the next menu needs on the channel or its forms, records Home as the menu
 * left, and calls GotoMenu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalvibex
{
    /// <summary>
    /// The home menu of a channel: the ways to find a program (objectives, indications, body
    /// areas, cellular, diagnostics) above the six therapy groups.
    /// </summary>
    public class FormHome : UserControl
    {
        public PictureBox GeneralTemplate;

        private Channel ThisChannel;
        private FormMain FormMain;

        /// <summary>
        /// The menus of the upper row with their title strings.
        /// </summary>
        private FormMain.MenuType[] MenuTiles = { FormMain.MenuType.Objectives, FormMain.MenuType.Indications,
            FormMain.MenuType.BodyArea, FormMain.MenuType.Cellular, FormMain.MenuType.Diagnostics };
        /// <summary>
        /// String numbers for XmlData.Get_String, matched to MenuTiles by index.
        /// </summary>
        private int[] MenuTileStrings = { 1, 197, 708, 224, 624 };
        private Rectangle[] MenuTileRects = new Rectangle[5];
        /// <summary>
        /// The therapy groups of the lower row, in the order of their SelectedTherapyID.
        /// </summary>
        private Rectangle[] TherapyTileRects = new Rectangle[6];

        public FormHome(Channel ThisChannel, FormMain FormMain)
        {
            this.ThisChannel = ThisChannel;
            this.FormMain = FormMain;
            Size = new Size(800, Globals.FormGeneral_Height);
            Visible = false;

            GeneralTemplate = FormMain.AddTemplate(this, new Rectangle(0, 0, Width, Height), GeneralTemplate_MouseDown);

            // Menu tiles are 147 wide on a 157 step, leaving 10 px gaps: tile 4 spans x 638 to
            // 785, inside the 800 px width.
            for (int i = 0; i < MenuTileRects.Length; i++)
                MenuTileRects[i] = new Rectangle(10 + i * 157, 20, 147, 90);
            // Therapy tiles are 120 square on a 132 step; tile 5 spans x 670 to 790, and y 150 to
            // 270 clears the menu row, which ends at 110.
            for (int i = 0; i < TherapyTileRects.Length; i++)
                TherapyTileRects[i] = new Rectangle(10 + i * 132, 150, 120, 120);
        }

        public void InitHomeForm()
        {
            DrawFormElements();
        }

        private Bitmap[] TherapyButtons
        {
            // A new array on each read; its order must follow therapy IDs 0 to 5, since the tile
            // at index i shows Therapy ID i and selects it on click.
            get { return new Bitmap[] { Bitmaps.ButtonET, Bitmaps.ButtonUS, Bitmaps.ButtonLA, Bitmaps.ButtonIont, Bitmaps.ButtonCO, Bitmaps.ButtonPhono }; }
        }

        public void DrawFormElements()
        {
            Graphics g = Graphics.FromImage(GeneralTemplate.Image);
            StringFormat Centered = new StringFormat();
            Centered.Alignment = StringAlignment.Center;
            Centered.LineAlignment = StringAlignment.Center;

            // The background goes first, so each call repaints the whole screen rather than
            // drawing over the last picture.
            g.DrawImage(Bitmaps.Template_Level1, 0, 0, Width, Height);

            for (int i = 0; i < MenuTileRects.Length; i++)
            {
                g.FillRectangle(new SolidBrush(Globals.ColorButton), MenuTileRects[i]);
                g.DrawString(XmlData.Get_String(MenuTileStrings[i]), Globals.FontListTxt, new SolidBrush(Globals.ColorText4), MenuTileRects[i], Centered);
            }

            Bitmap[] Buttons = TherapyButtons;
            for (int i = 0; i < TherapyTileRects.Length; i++)
            {
                Rectangle r = TherapyTileRects[i];
                g.DrawImage(Buttons[i], r);
                // The title sits 5 px under its tile in a box 10 px wider than the tile, so a
                // longer title may reach 5 px past each side.
                g.DrawString(XmlData.Get_String(XmlData.XMLTherapies.Therapy.FindByID(i).StrNr), Globals.FontTextTxt,
                    new SolidBrush(Globals.ColorText1), new RectangleF(r.X - 5, r.Bottom + 5, r.Width + 10, 40), Centered);
            }

            g.Dispose();
        }

        private void GeneralTemplate_MouseDown(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < MenuTileRects.Length; i++)
            {
                if (MenuTileRects[i].Contains(e.Location))
                {
                    // Body areas lead to the indications of one area; the full list starts over.
                    if (MenuTiles[i] == FormMain.MenuType.Indications)
                        ThisChannel.FormIndications.UseBodyAreaList = false;
                    ThisChannel.Previous_Menu = FormMain.MenuType.Home;
                    ThisChannel.GotoMenu(MenuTiles[i], true, false, true);
                    return;
                }
            }
            for (int i = 0; i < TherapyTileRects.Length; i++)
            {
                if (TherapyTileRects[i].Contains(e.Location))
                {
                    ThisChannel.FormTherapy.SelectedTherapyID = i;
                    ThisChannel.Previous_Menu = FormMain.MenuType.Home;
                    ThisChannel.GotoMenu(FormMain.MenuType.Therapies, true, false, true);
                    return;
                }
            }
        }
    }
}
