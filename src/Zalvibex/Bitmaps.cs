/*
 * Loads every picture the interface draws into public static Bitmap fields, almost all of them in
 * field initializers that run once, in textual order, when the class is first touched. Every load
 * goes through LoadPictureFromDisk, which swaps any failure for a 1x1 bitmap and raises the shared
 * BitmapLoadfailed flag, so callers never get null but can check that flag once after startup. The
 * six home-screen buttons are the exception: they stay null until LoadTherapyIcons picks grey or
 * normal versions from a software parameter. SetImageAttr separately prepares a shared
 * ImageAttributes with a red colour key.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GLib.Widgets;
using System.Drawing;
using System.Drawing.Imaging;


namespace Zalvibex
{
    // Static class that defines all bitmaps. It is called at the start of the FormMain constructor with "LoadTherapyIcons".

    static public class Bitmaps
    {
        /// <summary>
        /// Set to true by any failed load and never cleared here. Static initializers run top to
        /// bottom, so this field must stay above the first bitmap field: placed below, its "=
        /// false" initializer would run after those loads and wipe out a failure they had already
        /// recorded.
        /// </summary>
        public static bool BitmapLoadfailed = false;
        /// <summary>
        /// Shared by every caller and has no colour key until SetImageAttr runs, so drawing with it
        /// earlier applies no transparency.
        /// </summary>
        public static ImageAttributes ImageAttr = new ImageAttributes();

        //Level 1
        public static Bitmap Template_Level1 = LoadPictureFromDisk("Pics_Common\\Template_Level1.jpg", false);


        /// <summary>
        /// These fields pass DataFile false, so each path is joined to Globals.BitmapsDir as that
        /// value stands at the moment the class is first used; it has to be set before anything
        /// touches Bitmaps.
        /// </summary>
        public static Bitmap Selection = LoadPictureFromDisk("Pics_Params\\Selection.jpg", false);
        public static Bitmap Par_Lim = LoadPictureFromDisk("Pics_Params\\Par_Lim.jpg", false);

        // Level 2
        // Beginning Output screen 
        public static Bitmap Output_Template = LoadPictureFromDisk("Pics_Output\\Output_Template.jpg", false);
        /// <summary>
        /// Two selected variants of the output template, loaded from separate files, so changing
        /// one never affects the other.
        /// </summary>
        public static Bitmap Output_Template_Selected = LoadPictureFromDisk("Pics_Output\\Output_Template_Selected.jpg", false);
        public static Bitmap Output_Template_Selected_Empty = LoadPictureFromDisk("Pics_Output\\Output_Template_Selected_Empty.jpg", false);
        public static Bitmap Stop = LoadPictureFromDisk("Pics_Output\\Stop.jpg", false);
        public static Bitmap Link = LoadPictureFromDisk("Pics_Output\\Link.jpg", false);

        /// <summary>
        /// Synchronic comes in three separate images (plain, disabled, selected) rather than one
        /// image modified at draw time.
        /// </summary>
        public static Bitmap Synchronic = LoadPictureFromDisk("Pics_Output\\Synchronic.jpg", false);
        public static Bitmap Synchronic_Disabled = LoadPictureFromDisk("Pics_Output\\Synchronic_Disabled.jpg", false);
        public static Bitmap Synchronic_Selected = LoadPictureFromDisk("Pics_Output\\Synchronic_Selected.jpg", false);

        public static Bitmap Clock = LoadPictureFromDisk("Pics_Output\\Clock.jpg", false);
        public static Bitmap Clock_Selected = LoadPictureFromDisk("Pics_Output\\Clock_Selected.jpg", false);

        /// <summary>
        /// From here each picture is paired with a "_Selected" file of the same base name in
        /// Pics_Output.
        /// </summary>
        public static Bitmap None = LoadPictureFromDisk("Pics_Output\\None.jpg", false);
        public static Bitmap None_Selected = LoadPictureFromDisk("Pics_Output\\None_Selected.jpg", false);
        public static Bitmap ET = LoadPictureFromDisk("Pics_Output\\ET.jpg", false);
        public static Bitmap ET_Selected = LoadPictureFromDisk("Pics_Output\\ET_Selected.jpg", false);
        public static Bitmap ET_Alt = LoadPictureFromDisk("Pics_Output\\ET_Alt.jpg", false);
        public static Bitmap ET_Alt_Selected = LoadPictureFromDisk("Pics_Output\\ET_Alt_Selected.jpg", false);
        public static Bitmap US = LoadPictureFromDisk("Pics_Output\\US.jpg", false);
        public static Bitmap US_Selected = LoadPictureFromDisk("Pics_Output\\US_Selected.jpg", false);
        public static Bitmap CO = LoadPictureFromDisk("Pics_Output\\CO.jpg", false);
        public static Bitmap CO_Selected = LoadPictureFromDisk("Pics_Output\\CO_Selected.jpg", false);
        public static Bitmap LA = LoadPictureFromDisk("Pics_Output\\LA.jpg", false);
        public static Bitmap LA_Selected = LoadPictureFromDisk("Pics_Output\\LA_Selected.jpg", false);
        public static Bitmap PH = LoadPictureFromDisk("Pics_Output\\PH.jpg", false);
        public static Bitmap PH_Selected = LoadPictureFromDisk("Pics_Output\\PH_Selected.jpg", false);
        public static Bitmap IO = LoadPictureFromDisk("Pics_Output\\IO.jpg", false);
        public static Bitmap IO_Selected = LoadPictureFromDisk("Pics_Output\\IO_Selected.jpg", false);
        public static Bitmap A = LoadPictureFromDisk("Pics_Output\\A.jpg", false);
        public static Bitmap A_Selected = LoadPictureFromDisk("Pics_Output\\A_Selected.jpg", false);
        public static Bitmap B = LoadPictureFromDisk("Pics_Output\\B.jpg", false);
        public static Bitmap B_Selected = LoadPictureFromDisk("Pics_Output\\B_Selected.jpg", false);
        public static Bitmap TT = LoadPictureFromDisk("Pics_Output\\TT.jpg", false);
        public static Bitmap TT_Selected = LoadPictureFromDisk("Pics_Output\\TT_Selected.jpg", false);
        /// <summary>
        /// The warning images use the same six short names as the output pictures above; each is a
        /// separate file.
        /// </summary>
        public static Bitmap Warning_ET = LoadPictureFromDisk("Pics_Output\\Warning_ET.jpg", false);
        public static Bitmap Warning_US = LoadPictureFromDisk("Pics_Output\\Warning_US.jpg", false);
        public static Bitmap Warning_LA = LoadPictureFromDisk("Pics_Output\\Warning_LA.jpg", false);
        public static Bitmap Warning_IO = LoadPictureFromDisk("Pics_Output\\Warning_IO.jpg", false);
        public static Bitmap Warning_PH = LoadPictureFromDisk("Pics_Output\\Warning_PH.jpg", false);
        public static Bitmap Warning_CO = LoadPictureFromDisk("Pics_Output\\Warning_CO.jpg", false);
        public static Bitmap Advice = LoadPictureFromDisk("Pics_Output\\Advice.jpg", false);

        // SubWindow Level2
        public static Bitmap Window = LoadPictureFromDisk("Pics_SubWindow\\Window.jpg", false);
        /// <summary>
        /// Close_Hide and Vector come from Pics_SubWindow, while the two background images below
        /// come from Pics_Common despite sitting in this group.
        /// </summary>
        public static Bitmap Vector = LoadPictureFromDisk("Pics_SubWindow\\Vector.jpg", false);
        public static Bitmap Close_Hide = LoadPictureFromDisk("Pics_SubWindow\\Close_Hide.jpg", false);
        public static Bitmap BackgroundTreatment = LoadPictureFromDisk("Pics_Common\\BackgroundTreatment.jpg", false);
        public static Bitmap BackgroundLevel123 = LoadPictureFromDisk("Pics_Common\\BackgroundLevel123.jpg", false);



        // Level 2 Menue
        public static Bitmap BackgroundLevel2Icons_Combi = LoadPictureFromDisk("Pics_Common\\BackgroundLevel2Icons_Combi.jpg", false);
        public static Bitmap BackgroundLevel2Icons_Duo = LoadPictureFromDisk("Pics_Common\\BackgroundLevel2Icons_Duo.jpg", false);

        // Level 3 Menue
        // Square on the Left side to increment level
        public static Bitmap Slider = LoadPictureFromDisk("Pics_Common\\Slider.jpg", false);
        public static Bitmap NoSlider = LoadPictureFromDisk("Pics_Common\\NoSlider.jpg", false);
        public static Bitmap SliderUpButton = LoadPictureFromDisk("Pics_Common\\SliderUpButton.jpg", false);
        public static Bitmap SliderDownButton = LoadPictureFromDisk("Pics_Common\\SliderDownButton.jpg", false);
        public static Bitmap SliderBackground = LoadPictureFromDisk("Pics_Common\\SliderBackground.jpg", false);
        public static Bitmap Button_Slider = LoadPictureFromDisk("Pics_Common\\Button_Slider.jpg", false);

        // Icons for Button "IncrementLevel"
        // Icons for combi-Therapy
        public static Bitmap Icon_ET = LoadPictureFromDisk("Pics_Common\\IconET.jpg", false);
        public static Bitmap Icon_IO = LoadPictureFromDisk("Pics_Common\\IconIO.jpg", false);
        public static Bitmap Icon_US = LoadPictureFromDisk("Pics_Common\\IconUS.jpg", false);
        public static Bitmap Icon_PH = LoadPictureFromDisk("Pics_Common\\IconPH.jpg", false);
        public static Bitmap Icon_CO = LoadPictureFromDisk("Pics_Common\\IconCO.jpg", false);
        public static Bitmap Icon_LA = LoadPictureFromDisk("Pics_Common\\IconLA.jpg", false);
        public static Bitmap IconClock = LoadPictureFromDisk("Pics_Common\\IconClock.jpg", false);

        // Icons for combi-Therapy
        public static Bitmap Icon_ET_Selected = LoadPictureFromDisk("Pics_Common\\IconET_Selected.jpg", false);
        public static Bitmap Icon_IO_Selected = LoadPictureFromDisk("Pics_Common\\IconIO_Selected.jpg", false);
        public static Bitmap Icon_US_Selected = LoadPictureFromDisk("Pics_Common\\IconUS_Selected.jpg", false);
        public static Bitmap Icon_PH_Selected = LoadPictureFromDisk("Pics_Common\\IconPH_Selected.jpg", false);
        public static Bitmap Icon_CO_Selected = LoadPictureFromDisk("Pics_Common\\IconCO_Selected.jpg", false);
        public static Bitmap Icon_LA_Selected = LoadPictureFromDisk("Pics_Common\\IconLA_Selected.jpg", false);

        // Icons for combi-Therapy
        public static Bitmap Icon_ET_Disabled = LoadPictureFromDisk("Pics_Common\\IconET_Disabled.jpg", false);
        public static Bitmap Icon_IO_Disabled = LoadPictureFromDisk("Pics_Common\\IconIO_Disabled.jpg", false);
        public static Bitmap Icon_US_Disabled = LoadPictureFromDisk("Pics_Common\\IconUS_Disabled.jpg", false);
        public static Bitmap Icon_PH_Disabled = LoadPictureFromDisk("Pics_Common\\IconPH_Disabled.jpg", false);
        public static Bitmap Icon_CO_Disabled = LoadPictureFromDisk("Pics_Common\\IconCO_Disabled.jpg", false);
        public static Bitmap Icon_LA_Disabled = LoadPictureFromDisk("Pics_Common\\IconLA_Disabled.jpg", false);
        /// <summary>
        /// Although it sits among the disabled icons, this is the selected variant of IconClock.
        /// </summary>
        public static Bitmap IconClock_Selected = LoadPictureFromDisk("Pics_Common\\IconClock_Selected.jpg", false);

        // Icons for Iont-Therapy
        public static Bitmap IconMono = LoadPictureFromDisk("Pics_Common\\IconMono.jpg", false);
        public static Bitmap IconQuad = LoadPictureFromDisk("Pics_Common\\IconQuad.jpg", false);
        public static Bitmap IconMono_Selected = LoadPictureFromDisk("Pics_Common\\IconMono_Selected.jpg", false);
        public static Bitmap IconQuad_Selected = LoadPictureFromDisk("Pics_Common\\IconQuad_Selected.jpg", false);

        // Activate the possibility to use colorkey for the Picture "UpArrow"
        public static void SetImageAttr()
        {
            // With low and high both Color.Red, only pixels exactly equal to pure red (255, 0, 0)
            // become transparent when an image is drawn through ImageAttr; any nearby shade stays
            // visible.
            ImageAttr.SetColorKey(Color.Red, Color.Red);
        }


        // Memory Bitmaps
        public static GPictureDb MemoryPicDb = new GPictureDb(PictureStates.Normal, Globals.BitmapsDir + "Pics_Memory");

        /// <summary>
        /// Normal is 0 and the others follow as 1 and 2; MemoryPicDb is created with Normal as its
        /// starting state.
        /// </summary>
        public enum PictureStates : int { Normal = 0, Selected, Disabled };

        /// <summary>
        /// Picture keys of the wizard's picture database.
        /// </summary>
        public enum PictureNames { Cirkel, NextStep };

        /// <summary>
        /// Picture keys of the memory picture database.
        /// </summary>
        public enum MemoryPics { KeybBackspace, KeybShift, KeybEnter, KeybCancel, KeybOk };

        // Loading Icons for each of therapies from FormMain()
        public static void LoadTherapyIcons()
        {
            // Ther_Icons values 0 and 1 both choose the grey buttons; any other value chooses the
            // normal ones. Par must hold at least one entry, or indexing Par[0] throws.
            if ((XmlData.SoftwareParams.Par[0].Ther_Icons == 0) ||
                (XmlData.SoftwareParams.Par[0].Ther_Icons == 1))
            {
                // Grey files share the normal base name with "_Grey" added, e.g. ButtonCO.jpg
                // becomes ButtonCO_Grey.jpg.
                ButtonCO = LoadPictureFromDisk("Pics_Home\\ButtonCO_Grey.jpg", false);
                ButtonET = LoadPictureFromDisk("Pics_Home\\ButtonET_Grey.jpg", false);
                ButtonIont = LoadPictureFromDisk("Pics_Home\\ButtonIont_Grey.jpg", false);
                ButtonLA = LoadPictureFromDisk("Pics_Home\\ButtonLA_Grey.jpg", false);
                ButtonPhono = LoadPictureFromDisk("Pics_Home\\ButtonPhono_Grey.jpg", false);
                ButtonUS = LoadPictureFromDisk("Pics_Home\\ButtonUS_Grey.jpg", false);
            }
            else // normal case
            {
                // Each call loads new Bitmap objects and replaces the current fields, so calling
                // this again after the parameter changes switches the set.
                ButtonCO = LoadPictureFromDisk("Pics_Home\\ButtonCO.jpg", false);
                ButtonET = LoadPictureFromDisk("Pics_Home\\ButtonET.jpg", false);
                ButtonIont = LoadPictureFromDisk("Pics_Home\\ButtonIont.jpg", false);
                ButtonLA = LoadPictureFromDisk("Pics_Home\\ButtonLA.jpg", false);
                ButtonPhono = LoadPictureFromDisk("Pics_Home\\ButtonPhono.jpg", false);
                ButtonUS = LoadPictureFromDisk("Pics_Home\\ButtonUS.jpg", false);
            }


        }

        #region BitmapOperation

        /// <summary>
        /// These have no initializer, so they stay null until LoadTherapyIcons runs; code that
        /// draws them before that gets null.
        /// </summary>
        public static Bitmap ButtonCO;
        public static Bitmap ButtonET;
        public static Bitmap ButtonIont;
        public static Bitmap ButtonLA;
        public static Bitmap ButtonPhono;
        public static Bitmap ButtonUS;

        #endregion BitmapOperation

        // Bitmap loading providing variable "DataFile" allows to load also bitmaps from the datafile, which are not memory bitmaps
        public static Bitmap LoadPictureFromDisk(String Path, bool DataFile)
        {
            // Always assigned in one of the two branches below, so the method never returns null.
            Bitmap Bmp;
           
                try
                {
                    // With DataFile true, Path is used as given, so it must be a full path; with
                    // false it is relative to Globals.BitmapsDir, e.g. "Pics_Output\\Stop.jpg"
                    // becomes Globals.BitmapsDir + "Pics_Output\\Stop.jpg", so BitmapsDir has to
                    // end with a separator.
                    // Paths are written with the device's backslashes.
                    Path = Path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
                    // The separator replacement above has already run, so both branches receive
                    // the converted path.
                    if (DataFile) 
                        Bmp = new Bitmap(Path);
                    else
                        Bmp = new Bitmap(Globals.BitmapsDir + Path);
                }
                catch (Exception)
                {
                    // Any exception lands here, such as a missing file or data that is not an
                    // image; the 1x1 bitmap keeps drawing code running and the flag records the
                    // failure for a later check.
                    Bmp = new Bitmap(1, 1);
                    BitmapLoadfailed = true;
                }
            
            // The caller owns the returned bitmap; nothing here keeps or disposes it.
            return Bmp;
        }

        // Load a picture array automatically   
        private static Bitmap[] LoadPictureArrayFromDisk(String Path, int Number_of_bitmaps)
        {
            // Files are numbered from zero: Path "Pics_Common\\Frame" with a count of 3 reads
            // Frame0.jpg, Frame1.jpg and Frame2.jpg from Globals.BitmapsDir. A count of 0 gives an
            // empty array; a negative count makes the array allocation throw before any loading.
            Bitmap[] PictureArray = new Bitmap[Number_of_bitmaps];

            for (int i = 0; i < Number_of_bitmaps; i++)
            {
                try
                {
                    // Unlike LoadPictureFromDisk, Path is not passed through the backslash
                    // replacement here, and there is no full-path option.
                    PictureArray[i] = new Bitmap(Globals.BitmapsDir + Path + i.ToString() + ".jpg");
                }
                catch (Exception)
                {
                    // Each file is tried on its own, so one failure fills only that slot with a
                    // 1x1 bitmap and the loop carries on with the next index.
                    PictureArray[i] = new Bitmap(1, 1);
                    BitmapLoadfailed = true;
                }
            }
            // The array always has exactly Number_of_bitmaps entries and none of them is null.
            return PictureArray;
        }


    }
}
