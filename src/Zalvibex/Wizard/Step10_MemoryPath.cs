/*
 * Builds one wizard page where the user picks one of five rows, each a circle button, an icon and
 * a caption, and stores the choice as a number in the software parameters. The constructor builds
 * every control in a fixed order, then selects the row whose index is already stored. A click on
 * any row clears all five buttons and sets the one for that row, so exactly one stays set. Next
 * stores the index of the set button before raising NextClicked, and Prev only raises PrevClicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLib;
using GLib.UI;
using GLib.UI.Layout;

namespace Zalvibex.Wizard
{
	public class Step10_MemoryPath : GCanvas, IWizardLayout
	{
		/// <summary>
		/// The three lists are parallel by index: row i holds m_stateButtons[i], m_images[i] and
		/// the i-th caption, and the same i is the value written to Mem_Path.
		/// </summary>
		private List<GButton> m_stateButtons;
		private List<GPictureBox> m_images;
		private List<GHLayout> m_horLayouts;
		
		private GText m_title;
		private GText m_subtitle;
		/// <summary>
		/// Caption per row, kept so UpdateAllTexts can swap and re-measure the texts without
		/// rebuilding the rows.
		/// </summary>
		private List<GText> m_textsList;
		private GButton m_ownProgramsBtn;
		private GPictureBox m_ownProgramsImg;
		private GButton m_favouritesBtn;
		private GPictureBox m_favouritesImg;
		private GButton m_diagnosticsBtn;
		private GPictureBox m_diagnosticsImg;
		private GButton m_sequentialBtn;
		private GPictureBox m_sequentialImg;
		private GButton m_sharedBtn;
		private GPictureBox m_sharedImg;
		private GButton m_nextBtn;
		private GText m_screenInfoTxt;
		private GButton m_prevBtn;
		
		private FormWizard m_wizard;
		
		/// <summary>
		/// Everything is built in the constructor, so the wizard's picture database, icons and
		/// GeneralTemplate image must already be available when the page is created.
		/// </summary>
		public Step10_MemoryPath(FormWizard wizard)
		{
			m_wizard = wizard;	
			
			Location = new Point(0, 0);
			Size = new Size(Globals.StepViewWidth, Globals.StepViewHeight);
			
			InitializeComponents();
		}
		
		/// <summary>
		/// Order matters: the row loop indexes m_stateButtons and m_images, so those lists must
		/// exist before InitializeVertLayout, and CheckDefault needs the rows it clicks.
		/// </summary>
		public void InitializeComponents()
		{
			InitializeTitles();
			InitializeStateButtons();
			AddStateButtonsToList();
			InitializeImages();
			InitializeVertLayout();
			InitializeNavigations();
			
			CheckDefault();
		}
		
		public void InitializeTitles()
		{
			m_title = new GText(XmlData.Get_String(31039));
			m_title.AutoSize = false;
			m_title.Width = 350;
			m_title.Height = 30;
			// Centred horizontally: with the fixed width of 350 the left edge is half the page
			// width minus 175.
			m_title.Location = new Point((Width / 2) - (m_title.Width / 2), 55);
			m_title.TextAlignment = GContentAlignment.MiddleCenter;	
			m_title.Font = Globals.FontBigTextTxt;
			m_title.ForeColor = Globals.ColorText7;
			Add(m_title);
			
			m_subtitle = new GText(XmlData.Get_String(31040));
			m_subtitle.AutoSize = false;
			m_subtitle.MultiLine = true;
			m_subtitle.Width = 400;
			m_subtitle.Height = 20;
			// Placed 10 pixels under the title's bottom edge.
			m_subtitle.Location = new Point((Width / 2) - (m_subtitle.Width / 2), m_title.Y + m_title.Height + 10);
			m_subtitle.TextAlignment = GContentAlignment.BottomCenter;	
			m_subtitle.Font = Globals.FontTextTxt;
			m_subtitle.ForeColor = Globals.ColorText7;
			Add(m_subtitle);
		}
		
		public void InitializeStateButtons()
		{
			GButtonStyle ownProgramsButtonStyle = new GButtonStyle();
			ownProgramsButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Normal);
			ownProgramsButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Selected);
			ownProgramsButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Disabled);
			m_ownProgramsBtn = new GButton(ownProgramsButtonStyle);
			m_ownProgramsBtn.Enable = true;
			m_ownProgramsBtn.PushButton = false;
			// Starts set, but CheckDefault then clears every button and sets the stored row
			// instead.
			m_ownProgramsBtn.State = true;
			m_ownProgramsBtn.ImageAttributes = Bitmaps.ImageAttr;
			
			GButtonStyle favouritesButtonStyle = new GButtonStyle();
			favouritesButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Normal);
			favouritesButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Selected);
			favouritesButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Disabled);
			m_favouritesBtn = new GButton(favouritesButtonStyle);
			m_favouritesBtn.Enable = true;
			m_favouritesBtn.PushButton = false;
			m_favouritesBtn.ImageAttributes = Bitmaps.ImageAttr;
			
			GButtonStyle diagnosticsButtonStyle = new GButtonStyle();
			diagnosticsButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Normal);
			diagnosticsButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Selected);
			diagnosticsButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Disabled);
			m_diagnosticsBtn = new GButton(diagnosticsButtonStyle);
			m_diagnosticsBtn.Enable = true;
			m_diagnosticsBtn.PushButton = false;
			m_diagnosticsBtn.ImageAttributes = Bitmaps.ImageAttr;
			
			GButtonStyle sequentialButtonStyle = new GButtonStyle();
			sequentialButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Normal);
			sequentialButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Selected);
			sequentialButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Disabled);
			m_sequentialBtn = new GButton(sequentialButtonStyle);
			m_sequentialBtn.Enable = true;
			m_sequentialBtn.PushButton = false;
			m_sequentialBtn.ImageAttributes = Bitmaps.ImageAttr;
			
			GButtonStyle sharedButtonStyle = new GButtonStyle();
			sharedButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Normal);
			sharedButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Selected);
			sharedButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("Cirkel", Bitmaps.PictureStates.Disabled);
			m_sharedBtn = new GButton(sharedButtonStyle);
			m_sharedBtn.Enable = true;
			m_sharedBtn.PushButton = false;
			m_sharedBtn.ImageAttributes = Bitmaps.ImageAttr;
		}
		
		public void InitializeImages()
		{
			m_ownProgramsImg = new GPictureBox();
			m_ownProgramsImg.Image = m_wizard.OwnProgramsIcon;
			
			m_favouritesImg = new GPictureBox();
			m_favouritesImg.Image = m_wizard.FavouritesIcon;
			
			m_diagnosticsImg = new GPictureBox();
			m_diagnosticsImg.Image = m_wizard.DiagnosticsIcon;
			
			m_sequentialImg = new GPictureBox();
			m_sequentialImg.Image = m_wizard.SequentialIcon;
			
			m_sharedImg = new GPictureBox();
			m_sharedImg.Image = m_wizard.SharedIcon;
			
			m_images = new List<GPictureBox>();
			m_images.Add(m_ownProgramsImg);
			m_images.Add(m_favouritesImg);
			m_images.Add(m_diagnosticsImg);
			m_images.Add(m_sequentialImg);
			m_images.Add(m_sharedImg);
		}
		
		public void InitializeVertLayout()
		{
			m_textsList = new List<GText>();
			int largestWidth = 0;
			
			m_horLayouts = new List<GHLayout>();
			// Rows 0 to 3 take consecutive string ids starting at 31041, while row 4 uses a
			// separate id; UpdateAllTexts reloads them the same way.
			for (int i = 0; i < 5; i++)
			{
				GHLayout layout = new GHLayout();
				layout.Enable = true;
				
				GText text;
				
				if (i == 4)
				{
					text = new GText(XmlData.Get_String(30014));	
				}
				else
				{
					text = new GText(XmlData.Get_String(31041 + i));
				}
				text.AutoSize = false;
				text.TextAlignment = GContentAlignment.MiddleLeft;	
				text.Font = Globals.FontTextTxt;
				text.ForeColor = Globals.ColorText7;
				text.MarginLeft = 10;
				m_textsList.Add(text);
				
				m_images[i].MarginLeft = 10;
				
				layout.Add(m_stateButtons[i]);
				layout.Add(m_images[i]);
				layout.Add(text);
				
				layout.Height = 40;
				
				// Each caption gets its measured width plus 10, and the widest measured text is
				// kept so every row can share one width afterwards.
				int textWidth = GetTextWidth(text);
				text.Width = textWidth + 10;
				if (textWidth > largestWidth)
				{
					largestWidth = textWidth;
				}
				
				// Rows are 40 high and stacked around the vertical middle: row 0 starts 80 above
				// it and row 4 starts 80 below it. The horizontal position set here is replaced in
				// the loop below once the shared width is known.
				layout.Location = new Point((this.Width / 2) - (layout.Width / 2), ((this.Height / 2) + (i - 2) * layout.Height));

				m_horLayouts.Add(layout);
			}
			
			// Every row gets the same width, so their left edges line up when centred. The extra
			// 30 matches the image's 10 margin, the caption's 10 margin and the 10 added to the
			// caption width. For example, a widest text of 120, an image of 32 and a button of 24
			// give a row width of 206.
			m_horLayouts.ForEach(layout =>
			{
				layout.Click += MenuItem_Click;
				layout.Width = largestWidth + m_images[0].Width + m_stateButtons[0].Width + 30;
				layout.X = this.Width / 2 - layout.Width / 2;
				this.Add(layout);
			});
		}
		
		/// <summary>
		/// Measures with a Graphics taken from the template image and disposes it straight away.
		/// The fractional width is truncated, so 87.6 becomes 87.
		/// </summary>
		public int GetTextWidth(GText text)
		{
			Graphics graphics = Graphics.FromImage(m_wizard.GeneralTemplate.Image);
			int textWidth = (int)graphics.MeasureString(text.Text, text.Font).Width;
			graphics.Dispose();
			return textWidth;
		}
		
		/// <summary>
		/// The order here sets which stored number maps to which row, and it must match the image
		/// order in InitializeImages.
		/// </summary>
		public void AddStateButtonsToList()
		{
			m_stateButtons = new List<GButton>();
			m_stateButtons.Add(m_ownProgramsBtn);
			m_stateButtons.Add(m_favouritesBtn);
			m_stateButtons.Add(m_diagnosticsBtn);
			m_stateButtons.Add(m_sequentialBtn);
			m_stateButtons.Add(m_sharedBtn);
		}
		
		public void InitializeNavigations()
		{
			GButtonStyle nextButtonStyle = new GButtonStyle();
			nextButtonStyle.NormalImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Normal);
			nextButtonStyle.ClickedImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Selected);
			nextButtonStyle.DisabledImage = m_wizard.WizardPicDB.GetImage("NextStep", Bitmaps.PictureStates.Disabled);
			m_nextBtn = new GButton(nextButtonStyle);
			// Next sits 5 pixels right of the centre line and Prev ends 5 pixels left of it,
			// leaving a 10 pixel gap between them.
			m_nextBtn.Location = new Point(this.Width / 2 + 5, 480);
			m_nextBtn.ImageAttributes = Bitmaps.ImageAttr;
			
			m_nextBtn.MarginLeft = 5;
			m_nextBtn.PushButton = true;
			m_nextBtn.Enable = true;
			m_nextBtn.Click += m_nextBtn_Click;
			
			Add(m_nextBtn);
			
			GButtonStyle prevButtonStyle = new GButtonStyle();
			prevButtonStyle.NormalImage = m_wizard.PrevStepButton;
			prevButtonStyle.ClickedImage = m_wizard.PrevStepButton;
			prevButtonStyle.DisabledImage = m_wizard.PrevStepButton;
			m_prevBtn = new GButton(prevButtonStyle);
			m_prevBtn.Location = new Point((Width / 2) - m_prevBtn.Width - 5, m_nextBtn.Y);
			m_prevBtn.ImageAttributes = Bitmaps.ImageAttr;
			
			m_prevBtn.MarginRight = 5;
			m_prevBtn.PushButton = true;
			m_prevBtn.Enable = true;
			m_prevBtn.Click += m_prevBtn_Click;			
			
			Add(m_prevBtn);
			
			// Fixed page label, centred under the buttons with the Next button's width and 20
			// pixels below them.
			m_screenInfoTxt = new GText("10/12");
			m_screenInfoTxt.AutoSize = false;
			m_screenInfoTxt.Width = m_nextBtn.Width;
			m_screenInfoTxt.Height = 30;
			m_screenInfoTxt.Location = new Point((Width / 2) - (m_nextBtn.Width / 2), m_nextBtn.Y + m_nextBtn.Height + 20);
			m_screenInfoTxt.TextAlignment = GContentAlignment.MiddleCenter;	
			m_screenInfoTxt.Font = Globals.FontTextBoldTxt;
			m_screenInfoTxt.ForeColor = Globals.ColorText7;
			Add(m_screenInfoTxt);	
		}
		
		/// <summary>
		/// Restores the stored choice by sending the matching row through the same handler a click
		/// uses, so the button states and repaint follow one path.
		/// </summary>
		public void CheckDefault()
		{
			Int32 MemPathNr = Convert.ToInt32(XmlData.SoftwareParams.Par[0].Mem_Path);
			MenuItem_Click(m_horLayouts[MemPathNr], null);
		}
		
		/// <summary>
		/// Finds the first button whose State is true and writes its position in the list as a
		/// byte, from 0 to 4 when a row is set.
		/// </summary>
		public void Save()
		{
			int Selected = m_stateButtons.IndexOf(m_stateButtons.Find(button => button.State == true));
			XmlData.SoftwareParams.Par[0].Mem_Path = Convert.ToByte(Selected);
		}

		/// <summary>
		/// Clears all buttons before setting one, which keeps the choice exclusive. The row's
		/// position in m_horLayouts picks the button with the same index. The template refresh
		/// repaints the page so the new button states show.
		/// </summary>
		private void MenuItem_Click(object sender, MouseEventArgs e)
		{
			m_stateButtons.ForEach(button =>
			{
				button.State = false;
			});
			
			GHLayout layout = (GHLayout)sender;
			int index = m_horLayouts.IndexOf(m_horLayouts.Find(lyt => lyt.Equals(layout)));
			m_stateButtons[index].State = true;
			
			m_wizard.GeneralTemplate.Refresh();
		}
		
		private void m_prevBtn_Click(object sender, MouseEventArgs e)
		{
			OnPrevClicked(e);	
		}
		
		/// <summary>
		/// Save runs before the event, so any handler of NextClicked already sees the new Mem_Path
		/// value.
		/// </summary>
		private void m_nextBtn_Click(object sender, MouseEventArgs e)
		{
			Save();
			OnNextClicked(e);
		}
		
		public event MouseEventHandler PrevClicked;
		/// <summary>
		/// When nothing is subscribed, the call does nothing; otherwise the page itself is passed
		/// as the sender.
		/// </summary>
		protected virtual void OnPrevClicked(MouseEventArgs e) 
		{
			if (PrevClicked != null) 
			{
				PrevClicked(this, e);
			}
		}
		
		public event MouseEventHandler NextClicked;
		protected virtual void OnNextClicked(MouseEventArgs e) 
		{
			if (NextClicked != null) 
			{
				NextClicked(this, e);
			}
		}
		
		/// <summary>
		/// Reloads every visible text in the current language using the same string ids as
		/// construction. The rows and their click handlers are kept, and only their sizes and
		/// positions change.
		/// </summary>
		public void UpdateAllTexts()
		{
			m_title.Text = XmlData.Get_String(31039);
			m_subtitle.Text = XmlData.Get_String(31040);
			
			for (int i = 0; i < 4; i++)
			{
				m_textsList[i].Text = XmlData.Get_String(31041 + i);	
			}
			
			m_textsList[4].Text = XmlData.Get_String(30014);

			// The new texts are measured again and the rows widened and centred as
			// InitializeVertLayout does, so a longer translation is not clipped.
			int largestWidth = 0;
			m_textsList.ForEach(text =>
			{
				int textWidth = GetTextWidth(text);
				text.Width = textWidth + 10;
				largestWidth = Math.Max(largestWidth, textWidth);
			});
			m_horLayouts.ForEach(layout =>
			{
				layout.Width = largestWidth + m_images[0].Width + m_stateButtons[0].Width + 30;
				layout.X = this.Width / 2 - layout.Width / 2;
			});
		}
    }
}
