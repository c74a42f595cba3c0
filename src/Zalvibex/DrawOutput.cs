/*
 * Draws one channel's output panel into an off-screen image through a Graphics bound to that
 * image, then refreshes both output controls so the new picture shows on screen.
 * Draw_Current_Output is the entry point: for the Pulson device it takes the Pulson path, which
 * reads all therapy data from Channel_A and uses CH only to decide which panel it is painting;
 * otherwise it takes the normal path, which reads this channel's own data. Each path first picks
 * the template, therapy symbol, brushes and warning icon from the main form's flags (bLevel_6,
 * bCO_Selected, bALT_Sync_Selected) and the therapy type. It then paints the background, symbol,
 * title, treatment time, therapy values and the advice and warning bars, in that order. Picture
 * files are cached per slot, and a slot reloads from disk only when its newly built path differs
 * from the one it last loaded; fields therefore carry images, paths and brushes from one draw to
 * the next.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;

namespace Zalvibex {
    public class DrawOutput {
        // CODE START 28/01/2014 : Circle Management

        private FormMain FormMain;
        /// <summary>
        /// Channel whose data the normal path draws. The Pulson path reads FormMain.Channel_A for
        /// its values and uses CH only through its ID, to tell the two panels apart.
        /// </summary>
        private Channel CH;
        /// <summary>
        /// Drawing surface bound to mImage. It is created in the constructor and replaced only by
        /// SetGraphics, and every Draw_ method paints through it, so it must always target the
        /// current mImage.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Target image. Its Width and Height size the Level 6 background fill and the full-width
        /// advice and warning bars.
        /// </summary>
        private Image mImage;
        /// <summary>
        /// Computed at the start of Draw_Normal_Output and read later by Draw_Normal_Treatment_Time
        /// and Draw_LA. Draw_Pulson_Output does not assign it, so it keeps the value from the last
        /// normal draw.
        /// </summary>
        private bool Selected;

        /// <summary>
        /// Each Current/Previous pair caches one picture slot. Previous holds the path of the
        /// bitmap now in the slot, so a redraw that builds the same path reuses the loaded bitmap
        /// instead of reading the file again.
        /// </summary>
        private string Current_Path_Circle_1 = "";
        private string Previous_Path_Circle_1 = "";
        /// <summary>
        /// The slot holds Bitmaps.A until the first path is loaded. In Level 6 it is drawn as the
        /// large progress circle, chosen by TT_Circle_Number.
        /// </summary>
        private Bitmap Circle_1 = Bitmaps.A;

        /// <summary>
        /// Second progress circle. Its file number is derived from an intensity fraction times 60
        /// in Draw_Normal_Output and Draw_Pulson_Output.
        /// </summary>
        private string Current_Path_Circle_2 = "";
        private string Previous_Path_Circle_2 = "";
        private Bitmap Circle_2 = Bitmaps.A;

        /// <summary>
        /// Polarity sprite slot, filled in Draw_ET; its path carries the Selection suffix.
        /// </summary>
        private string Current_Path_Polarity = "";
        private string Previous_Path_Polarity = "";
        private Bitmap Polarity = Bitmaps.A;

        /// <summary>
        /// Duty cycle picture slot, filled in Draw_US and Draw_Pulson_US and drawn only when
        /// bLevel_6 is set.
        /// </summary>
        private string Current_Path_Duty_Cycle = "";
        private string Previous_Path_Duty_Cycle = "";
        private Bitmap Duty_Cycle = Bitmaps.A;

        /// <summary>
        /// Contact level sprite slot, filled in Draw_US and Draw_Pulson_US and drawn in both
        /// layouts.
        /// </summary>
        private string Current_Path_Contact_Level = "";
        private string Previous_Path_Contact_Level = "";
        private Bitmap Contact_Level = Bitmaps.A;

        /// <summary>
        /// Ultrasound head sprite slot. Its path is rebuilt only for Small and Large heads; with no
        /// head, the old path stays and the image is not drawn.
        /// </summary>
        private string Current_Path_US_Head = "";
        private string Previous_Path_US_Head = "";
        private Bitmap US_Head = Bitmaps.A;

        /// <summary>
        /// Laser probe sprite slot. Its path is rebuilt only for Mono and Quad probes, and it is
        /// drawn only while a probe is connected.
        /// </summary>
        private string Current_Path_LaserType = "";
        private string Previous_Path_LaserType = "";
        private Bitmap LaserType = Bitmaps.A;
        // CODE END 28/01/2014 : Circle Management


        private Point TherapySymbol_Pos = new Point(0, 0);
        /// <summary>
        /// Symbol drawn at TherapySymbol_Pos. It persists between calls, and branches that do not
        /// assign it draw whatever the last call left here.
        /// </summary>
        private Bitmap TherapySymbol = Bitmaps.A;
        /// <summary>
        /// Background drawn at the origin outside Level 6; in Level 6 a solid fill is used instead.
        /// </summary>
        private Bitmap Template = Bitmaps.Output_Template_Selected_Empty;
        /// <summary>
        /// Icon drawn at the left of the warning bar, set per therapy in the branch selection.
        /// </summary>
        private Bitmap Warning = Bitmaps.Warning_ET;
        /// <summary>
        /// Text colour for titles, times and values. Draw_Normal_Output and Draw_Pulson_Output
        /// replace it according to selection and Level 6.
        /// </summary>
        private SolidBrush BrushText = new SolidBrush(Globals.ColorText1);
        private SolidBrush BrushWarningText = new SolidBrush(Globals.Color_ET_Text);
        /// <summary>
        /// Therapy colour. It fills the intensity bar, the warning bar background and the Pav text
        /// in Draw_LA.
        /// </summary>
        private SolidBrush TherapyColor = new SolidBrush(Globals.Color_ET_Light);
        /// <summary>
        /// Dark bar background painted under the intensity bar in Draw_ET outside Level 6.
        /// </summary>
        private SolidBrush IntensityBackground = new SolidBrush(Globals.Color_ET_Dark);

        ///<summary>
        ///Suffix to select the correct sprite
        ///</summary>
        private string Selection = "";



        // CODE START 28/01/2014 : Initialization

        ///<summary>
        ///Draws the output image.
        ///</summary>
        public DrawOutput(Channel _CH, FormMain _FormMain, Image _Image) {
            // The channel and form are kept for every later draw, because all layout decisions
            // read their flags at draw time.
            CH = _CH;
            FormMain = _FormMain;
            mImage = _Image;
            // The Graphics lives until SetGraphics disposes it. Graphics.FromImage needs an image
            // with a non-indexed pixel format.
            g = Graphics.FromImage(_Image);
        }
        // CODE END 28/01/2014 : Initialization
        ///<summary>
        ///Set the output image.
        ///</summary>
        public void SetGraphics(Image _Image) {
            // The old Graphics is disposed before it is replaced, releasing its GDI+ resources.
            // mImage is updated too, so size-based fills match the new image.
            g.Dispose();
            g = Graphics.FromImage(_Image);
            mImage = _Image;
        }

        /// <summary>
        /// Entry point for one redraw. The global device type, not this channel, picks the path, so
        /// on a Pulson device both panels are painted from Channel_A's data.
        /// </summary>
        public void Draw_Current_Output(bool _Selected) {
            if (Globals.Current_Device_Type == Globals.DeviceType.Pulson) {
                Draw_Pulson_Output();
            } else {
                Draw_Normal_Output(_Selected);
            }

            // Both channel controls are refreshed whichever channel was drawn. bLevel_6 chooses
            // between the maximized form's pair and the main form's pair.
            if (FormMain.bLevel_6 == true) {
                FormMain.FormOutputsMaximized.OutputCHA.Refresh();
                FormMain.FormOutputsMaximized.OutputCHB.Refresh();
            } else {
                FormMain.OutputCHA.Refresh();
                FormMain.OutputCHB.Refresh();
            }
        }

        ///<summary>
        ///Draws the output image on the CH selected outputwindow.
        ///</summary>
        ///<param name="_Selected">Used to select different images for Selected or Not selected.</param>
        ///<remarks>This function takes the current settings in the output and draws the image to show in the corresponding output.</remarks>
        public void Draw_Normal_Output(bool _Selected) {
            // Level 6 always clears selection. Otherwise the combined modes count as selected for
            // both channels: _Selected false, bCO_Selected true and bLevel_6 false give true,
            // while any input with bLevel_6 true gives false.
            Selected = (_Selected || FormMain.bALT_Sync_Selected || FormMain.bCO_Selected) && !FormMain.bLevel_6;

            // Selection is rebuilt here on every normal draw. The Pulson path can leave its own
            // value in the field, but it is never carried into a normal draw.
            if (Selected) {
                Selection = "_Selected";
            } else {
                Selection = "";
            }

            // Point is a struct, so this copies the global position, and the offset below does not
            // change Globals. Resetting on each call also stops the shift from accumulating:
            // (20,20) becomes (15,15) on every frame, never (10,10).
            TherapySymbol_Pos = Globals.Output_Symbol_Pos;
            // Whenever a therapy or combined mode is active, the symbol moves 5 px up and left,
            // matching the selected templates.
            if (FormMain.bCO_Selected || FormMain.bALT_Sync_Selected || CH.SelectedTherapyType != Channel.TherapyTypes.None) {
                TherapySymbol_Pos.X -= 5;
                TherapySymbol_Pos.Y -= 5;
            }

            // Default image template
            if ((FormMain.bALT_Sync_Selected || FormMain.bCO_Selected) && !FormMain.bLevel_6) {
                // The combined modes override per-channel selection and always use the filled
                // selected template with the selected text colour.
                Template = Bitmaps.Output_Template_Selected;
                BrushText = new SolidBrush(Globals.ColorText4);
            } else if (Selected) {
                BrushText = new SolidBrush(Globals.ColorText4);
                // With no therapy, the symbol is the channel letter sprite. With a therapy set,
                // TherapySymbol is assigned later in the therapy branch, and only the template is
                // chosen here.
                if (CH.SelectedTherapyType == Channel.TherapyTypes.None) {
                    Template = Bitmaps.Output_Template_Selected_Empty;
                    if (CH.ID == FormMain.Channel_ID.CH_A) {
                        TherapySymbol = Bitmaps.A_Selected;
                    } else {
                        TherapySymbol = Bitmaps.B_Selected;
                    }
                } else {
                    Template = Bitmaps.Output_Template_Selected;
                }
            } else {
                BrushText = new SolidBrush(Globals.ColorText1);
                Template = Bitmaps.Output_Template;
                // Not selected and no therapy gives the plain letter sprite. Not selected with a
                // therapy leaves the symbol to the therapy branch below.
                if (CH.SelectedTherapyType == Channel.TherapyTypes.None) {
                    if (CH.ID == FormMain.Channel_ID.CH_A) {
                        TherapySymbol = Bitmaps.A;
                    } else {
                        TherapySymbol = Bitmaps.B;
                    }
                }
            }

            // CODE START 17/03/2014 : Circle Management

            if (FormMain.bCO_Selected) {

                // Circle 1's file is TT_Circle_Number. Circle 2's file is a fraction times 60,
                // rounded and cast to byte; IntensityBarLength 0.25 gives 15, so the path ends in
                // 15.jpg. Math.Round rounds halves to even, so 0.5 becomes 0.
                Current_Path_Circle_1 = "Pics_Level6\\Progress_CO_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";
                // In CO mode channel A shows the intensity bar length in the large folder, and
                // channel B shows ISet_Percentage in the small folder.
                if (CH.ID == FormMain.Channel_ID.CH_A) {
                    Current_Path_Circle_2 = "Pics_Level6\\Progress_CO_Large\\" + (byte)Math.Round((CH.CurrentOutputData.IntensityBarLength * 60)) + ".jpg";
                } else {
                    Current_Path_Circle_2 = "Pics_Level6\\Progress_CO_Small\\" + (byte)Math.Round((CH.CurrentOutputData.ISet_Percentage * 60)) + ".jpg";
                }

                // In Level 6 the plain CO sprite is used; outside it the combined mode counts as
                // selected, so the selected variant is used.
                if (FormMain.bLevel_6) {
                    TherapySymbol = Bitmaps.CO;
                } else {
                    TherapySymbol = Bitmaps.CO_Selected;
                }

                // CO colours and warning icon replace whatever the previous therapy left in these
                // fields.
                Warning = Bitmaps.Warning_CO;
                BrushWarningText = new SolidBrush(Globals.Color_CO_Text);
                TherapyColor = new SolidBrush(Globals.Color_CO_Light);
                IntensityBackground = new SolidBrush(Globals.Color_CO_Dark);

            } else if (FormMain.bALT_Sync_Selected) {

                // In alternating or sync mode both channels use the ET large folder for both
                // circles, with the same numbering as the CO case.
                Current_Path_Circle_1 = "Pics_Level6\\Progress_ET_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";
                Current_Path_Circle_2 = "Pics_Level6\\Progress_ET_Large\\" + (byte)Math.Round((CH.CurrentOutputData.IntensityBarLength * 60)) + ".jpg";

                if (FormMain.bLevel_6) {
                    TherapySymbol = Bitmaps.ET_Alt;
                } else {
                    TherapySymbol = Bitmaps.ET_Alt_Selected;
                }

                Warning = Bitmaps.Warning_ET;
                BrushWarningText = new SolidBrush(Globals.Color_ET_Text);
                TherapyColor = new SolidBrush(Globals.Color_ET_Light);
                IntensityBackground = new SolidBrush(Globals.Color_ET_Dark);

            } else {
                // With TherapyTypes.None no case matches, so both circle paths keep their previous
                // values, and the comparison below reloads nothing.
                switch (CH.SelectedTherapyType) {
                    case Channel.TherapyTypes.ET: {
                            // The bIsIO variant sets its own folders, sprites and colours, then
                            // breaks out of the switch before the plain ET assignments run.
                            if (CH.FormTreatment.bIsIO) {
                                Current_Path_Circle_1 = "Pics_Level6\\Progress_IO_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";
                                Current_Path_Circle_2 = "Pics_Level6\\Progress_IO_Large\\" + (byte)Math.Round((CH.CurrentOutputData.IntensityBarLength * 60)) + ".jpg";

                                if (Selected) {
                                    TherapySymbol = Bitmaps.IO_Selected;
                                } else {
                                    TherapySymbol = Bitmaps.IO;
                                }

                                Warning = Bitmaps.Warning_IO;
                                BrushWarningText = new SolidBrush(Globals.Color_IO_Text);
                                TherapyColor = new SolidBrush(Globals.Color_IO_Light);
                                IntensityBackground = new SolidBrush(Globals.Color_IO_Dark);
                                break;
                            }

                            // Plain ET uses the same scheme as the IO branch with the ET folders
                            // and colours.
                            Current_Path_Circle_1 = "Pics_Level6\\Progress_ET_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";
                            Current_Path_Circle_2 = "Pics_Level6\\Progress_ET_Large\\" + (byte)Math.Round((CH.CurrentOutputData.IntensityBarLength * 60)) + ".jpg";

                            if (Selected) {
                                TherapySymbol = Bitmaps.ET_Selected;
                            } else {
                                TherapySymbol = Bitmaps.ET;
                            }

                            Warning = Bitmaps.Warning_ET;
                            BrushWarningText = new SolidBrush(Globals.Color_ET_Text);
                            TherapyColor = new SolidBrush(Globals.Color_ET_Light);
                            IntensityBackground = new SolidBrush(Globals.Color_ET_Dark);
                            break;
                        }

                    case Channel.TherapyTypes.US: {
                            // The bIsPH variant of US uses the PH folders. Its second circle
                            // follows ISet_Percentage in the small folder, as plain US does.
                            if (CH.FormTreatment.bIsPH) {
                                Current_Path_Circle_1 = "Pics_Level6\\Progress_PH_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";
                                Current_Path_Circle_2 = "Pics_Level6\\Progress_PH_Small\\" + (byte)Math.Round((CH.CurrentOutputData.ISet_Percentage * 60)) + ".jpg";

                                if (Selected) {
                                    TherapySymbol = Bitmaps.PH_Selected;
                                } else {
                                    TherapySymbol = Bitmaps.PH;
                                }

                                Warning = Bitmaps.Warning_PH;
                                BrushWarningText = new SolidBrush(Globals.Color_PH_Text);
                                TherapyColor = new SolidBrush(Globals.Color_PH);
                                break;
                            }

                            Current_Path_Circle_1 = "Pics_Level6\\Progress_US_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";
                            Current_Path_Circle_2 = "Pics_Level6\\Progress_US_Small\\" + (byte)Math.Round((CH.CurrentOutputData.ISet_Percentage * 60)) + ".jpg";

                            if (Selected) {
                                TherapySymbol = Bitmaps.US_Selected;
                            } else {
                                TherapySymbol = Bitmaps.US;
                            }

                            Warning = Bitmaps.Warning_US;
                            BrushWarningText = new SolidBrush(Globals.Color_US_Text);
                            TherapyColor = new SolidBrush(Globals.Color_US);
                            break;
                        }

                    // LA assigns only circle 1's path, so Circle_2 keeps its previous path and
                    // bitmap.
                    case Channel.TherapyTypes.LA: {
                            Current_Path_Circle_1 = "Pics_Level6\\Progress_LA_Large\\" + CH.CurrentOutputData.TT_Circle_Number + ".jpg";

                            if (Selected) {
                                TherapySymbol = Bitmaps.LA_Selected;
                            } else {
                                TherapySymbol = Bitmaps.LA;
                            }

                            Warning = Bitmaps.Warning_LA;
                            BrushWarningText = new SolidBrush(Globals.Color_LA_Text);
                            TherapyColor = new SolidBrush(Globals.Color_LA);
                            break;
                        }
                }
            }

            // Previous is updated even when nothing was loaded, so the slot always records the
            // path its bitmap belongs to.
            if (Current_Path_Circle_1 != Previous_Path_Circle_1) {
                Circle_1 = Bitmaps.LoadPictureFromDisk(Current_Path_Circle_1, false);
            }
            Previous_Path_Circle_1 = Current_Path_Circle_1;

            if (Current_Path_Circle_2 != Previous_Path_Circle_2) {
                Circle_2 = Bitmaps.LoadPictureFromDisk(Current_Path_Circle_2, false);
            }
            Previous_Path_Circle_2 = Current_Path_Circle_2;
            // CODE END 17/03/2014 : Circle Management

            // CODE START 25/03/2014 : Level 6 Background Color

            if (FormMain.bLevel_6) {
                // The using block disposes the brush right after the fill. In Level 6 the solid
                // colour replaces the template image.
                using (SolidBrush Background = new SolidBrush(Globals.ColorOutputWindow))
                    g.FillRectangle(Background, 0, 0, mImage.Width, mImage.Height);
            } else {
                g.DrawImage(Template, 0, 0);
            }
            // CODE END 25/03/2014 : Level 6 Background Color

            if (Selected || FormMain.bCO_Selected || FormMain.bALT_Sync_Selected) {
                if (FormMain.Current_ChannelIndependent_Menu != FormMain.Channel_Independent_Menu.MenuNone || CH.Current_Menu == FormMain.MenuType.MemorySave) {
                    if (FormMain.Blinking == false)
                        g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                } else {
                    g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                }
            } else {
                // An unselected panel always shows its symbol, whatever the menu state.
                g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
            }
            // With bool operands, the non-short-circuit | gives the same result as ||, though
            // every operand is evaluated. The data sections draw only when a therapy or a combined
            // mode is active.
            if (CH.SelectedTherapyType != Channel.TherapyTypes.None | FormMain.bCO_Selected | FormMain.bALT_Sync_Selected) {
                Draw_Normal_Title();
                Draw_Normal_Treatment_Time();

                // & binds tighter than |, so this reads ET, or CO on channel A, or
                // alternating/sync mode. CO thus shows ET values on channel A and US values on
                // channel B.
                if (CH.SelectedTherapyType == Channel.TherapyTypes.ET | (FormMain.bCO_Selected & CH.ID == FormMain.Channel_ID.CH_A) | FormMain.bALT_Sync_Selected) {
                    Draw_ET();
                }
                // Laser values draw only for an LA therapy with a connected probe,
                // FormMain.LaserKeyOK set and the probe enabled on the treatment form. Without
                // braces, the if governs only the Draw_LA call.
                if (CH.SelectedTherapyType == Channel.TherapyTypes.LA && FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe != LASModule.LaserProbes.None && FormMain.LaserKeyOK && CH.FormTreatment.LaserProbeEnabled)
                    // CODE END 09/04/2014 : Laser Probe Enabling Option
                    Draw_LA();

                // US values draw for a US therapy or for channel B in CO mode, the counterpart of
                // the ET rule above.
                if (CH.SelectedTherapyType == Channel.TherapyTypes.US | (FormMain.bCO_Selected & CH.ID == FormMain.Channel_ID.CH_B)) {
                    Draw_US();
                }

                // Advice and warning bars are drawn last, so they paint over anything already in
                // the bottom rows.
                Draw_Normal_Warning_Advice();
            }
        }

        /// <summary>
        /// Paints the panel for the Pulson device. All values come from Channel_A, and CH.ID
        /// decides whether this panel is the active one for Set_Active_Channel or an idle letter
        /// panel.
        /// </summary>
        public void Draw_Pulson_Output() {

            // The position is reset on each call for the same reason as in Draw_Normal_Output, so
            // the 5 px shift below never accumulates.
            TherapySymbol_Pos = Globals.Output_Symbol_Pos;

            // CODE START 06/05/2015 : PULSON Concomitant Therapy

            if (FormMain.Channel_A.SelectedTherapyType != Channel.TherapyTypes.None) {

                // PHONODYNAMIC
                if (FormMain.Channel_A.FormTreatment.bIsPH) {

                    // Paths, symbol and colours are prepared only when Channel_A has a therapy.
                    // bIsPH chooses the PH folders, and otherwise the US folders are used.
                    Current_Path_Circle_1 = "Pics_Level6\\Progress_PH_Large\\" + FormMain.Channel_A.CurrentOutputData.TT_Circle_Number + ".jpg";
                    Current_Path_Circle_2 = "Pics_Level6\\Progress_PH_Small\\" + (byte)Math.Round((FormMain.Channel_A.CurrentOutputData.ISet_Percentage * 60)) + ".jpg";

                    TherapySymbol = Bitmaps.PH_Selected;
                    // Outside Level 6 the selected sprite is used; in Level 6 the plain one.
                    if (FormMain.bLevel_6 == false) {
                        TherapySymbol = Bitmaps.PH_Selected;
                    }

                    else {
                        TherapySymbol = Bitmaps.PH;
                    }

                    Warning = Bitmaps.Warning_PH;
                    BrushWarningText = new SolidBrush(Globals.Color_PH_Text);
                    TherapyColor = new SolidBrush(Globals.Color_PH);

                }

                // ULTRASOUND
                else {

                    // Same scheme as the PH branch, using the US folders, sprites and colours.
                    Current_Path_Circle_1 = "Pics_Level6\\Progress_US_Large\\" + FormMain.Channel_A.CurrentOutputData.TT_Circle_Number + ".jpg";
                    Current_Path_Circle_2 = "Pics_Level6\\Progress_US_Small\\" + (byte)Math.Round((FormMain.Channel_A.CurrentOutputData.ISet_Percentage * 60)) + ".jpg";

                    if (FormMain.bLevel_6 == false) {
                        TherapySymbol = Bitmaps.US_Selected;
                    }

                    else {
                        TherapySymbol = Bitmaps.US;
                    }

                    Warning = Bitmaps.Warning_US;
                    BrushWarningText = new SolidBrush(Globals.Color_US_Text);
                    TherapyColor = new SolidBrush(Globals.Color_US);

                }

            }

            // && binds tighter than ||. Channel_A needs a therapy, and then Set_Active_Channel
            // values 0 and 4 make the CH_A panel active while value 1 makes the CH_B panel active.
            // Any other combination takes the idle branch below.
            if (FormMain.Channel_A.SelectedTherapyType != Channel.TherapyTypes.None && ((FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 0 || FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 4) && CH.ID == FormMain.Channel_ID.CH_A) || (FormMain.Channel_A.SelectedTherapyType != Channel.TherapyTypes.None && FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel == 1 && CH.ID == FormMain.Channel_ID.CH_B)) {

                // The active panel uses the selected template with the symbol moved 5 px up and
                // left, as in the normal path.
                TherapySymbol_Pos.X -= 5;
                TherapySymbol_Pos.Y -= 5;
                Template = Bitmaps.Output_Template_Selected;
                // CODE END 06/05/2015 : PULSON Concomitant Therapy

                // CODE START 06/05/2015 : PULSON Level 6 Output

                if (FormMain.bLevel_6) {
                    // The text colour follows the layout: ColorText1 on the Level 6 solid
                    // background, ColorText4 on the selected template.
                    BrushText = new SolidBrush(Globals.ColorText1);
                } else {
                    BrushText = new SolidBrush(Globals.ColorText4);
                }
                // CODE END 06/05/2015 : PULSON Level 6 Output

                // CODE START 17/03/2014 : Circle Management
                if (Current_Path_Circle_1 != Previous_Path_Circle_1) {
                    Circle_1 = Bitmaps.LoadPictureFromDisk(Current_Path_Circle_1, false);
                }
                Previous_Path_Circle_1 = Current_Path_Circle_1;

                if (Current_Path_Circle_2 != Previous_Path_Circle_2) {
                    Circle_2 = Bitmaps.LoadPictureFromDisk(Current_Path_Circle_2, false);
                }
                Previous_Path_Circle_2 = Current_Path_Circle_2;
                // CODE END 17/03/2014 : Circle Management

                // CODE START 06/05/2015 : PULSON Level 6 Output

                if (FormMain.bLevel_6) {
                    // CODE START 25/03/2014 : Level 6 Background Color
                    using (SolidBrush Background = new SolidBrush(Globals.ColorOutputWindow))
                        g.FillRectangle(Background, 0, 0, mImage.Width, mImage.Height);
                    // CODE END 25/03/2014 : Level 6 Background Color
                } else {
                    g.DrawImage(Template, 0, 0);
                }

                // Blinking is keyed to Channel_A's menu, because the Pulson panels show
                // Channel_A's therapy.
                if (FormMain.Current_ChannelIndependent_Menu != FormMain.Channel_Independent_Menu.MenuNone || FormMain.Channel_A.Current_Menu == FormMain.MenuType.MemorySave) {
                    if (FormMain.Blinking == false) {
                        g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                    }
                } else {
                    g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                }

                // The title, time, US values and bars are always drawn for the active panel in
                // this order, with the bars last so they overlay the bottom rows.
                Draw_Pulson_Title();
                Draw_Pulson_Treatment_Time();

                Draw_Pulson_US();

                Draw_Pulson_Warning_Advice();

                // The return keeps the active panel out of the idle branch below.
                return;
                // CODE END 06/05/2015 : PULSON Level 6 Output
            }

            // CODE START 06/05/2015 : PULSON Level 6 Output
            else {
                // Level 6
                if (FormMain.bLevel_6) {
                    // In Level 6 the idle panel is left as a blank background with no symbol or
                    // text.
                    using (SolidBrush Background = new SolidBrush(Globals.ColorOutputWindow))
                        g.FillRectangle(Background, 0, 0, mImage.Width, mImage.Height);
                    return;
                } else {
                    // Nessun comportamente differente nel caso ci sia o meno la seconda terapia (per mantenere le informazioni grafiche di destra processate in precedenza
                    // le quali rimarranno anche nel caso in cui non ci sia la seconda terapia
                    if (CH.ID == FormMain.Channel_ID.CH_A) {
                        // CH_A with a therapy that is active on the other panel gets the plain
                        // template and the A sprite. CH_A with no therapy gets the selected-empty
                        // template and A_Selected.
                        if (FormMain.Channel_A.SelectedTherapyType != Channel.TherapyTypes.None) {
                            Template = Bitmaps.Output_Template;
                            TherapySymbol = Bitmaps.A;
                        } else {
                            Template = Bitmaps.Output_Template_Selected_Empty;
                            TherapySymbol = Bitmaps.A_Selected;
                        }
                    } else {
                        // An idle CH_B panel always shows the plain template and the B sprite.
                        Template = Bitmaps.Output_Template;
                        TherapySymbol = Bitmaps.B;
                    }
                }
                // CODE END 06/05/2015 : PULSON Level 6 Output

                g.DrawImage(Template, 0, 0);

                // On CH_A the symbol blinks under an open menu only when there is no therapy or
                // Set_Active_Channel is not 1. When the therapy runs on CH_B, the symbol is drawn
                // steadily, as it always is on CH_B.
                if (CH.ID == FormMain.Channel_ID.CH_A) {
                    if (FormMain.Channel_A.SelectedTherapyType == Channel.TherapyTypes.None || (FormMain.Channel_A.CurrentUSParameters.Set_Active_Channel != 1)) {
                        if (FormMain.Current_ChannelIndependent_Menu != FormMain.Channel_Independent_Menu.MenuNone || FormMain.Channel_A.Current_Menu == FormMain.MenuType.MemorySave) {
                            if (FormMain.Blinking == false) {
                                g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                            }
                        } else {
                            g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                        }
                    } else {
                        g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                    }
                } else {
                    g.DrawImage(TherapySymbol, TherapySymbol_Pos.X, TherapySymbol_Pos.Y);
                }
                // CODE END 06/05/2015 : PULSON Level 6 Output
            }

        }

        private void Draw_Normal_Title() {
            // && binds tighter than ||. In the combined modes only the channel matching
            // FormMain.SelectedChannel draws the title; otherwise every channel draws its own.
            if (CH.ID == FormMain.SelectedChannel.ID || !FormMain.bALT_Sync_Selected && !FormMain.bCO_Selected) {
                if (FormMain.bLevel_6) {
                    // Level 6
                    string PNumber = XmlData.Get_String(198) + " " + CH.CurrentOutputData.Program_Number;

                    // Each Level 6 line is centred on L6_Output_Title_Pos.X by subtracting half
                    // its measured width: a 60 px name with centre 100 starts at 70. The program
                    // line sits 18 px lower and uses string 198 from XmlData as its prefix.
                    g.DrawString(CH.CurrentOutputData.CurrentForm_Name, Globals.FontListTxt, BrushText, (Globals.L6_Output_Title_Pos.X - (g.MeasureString(CH.CurrentOutputData.CurrentForm_Name, Globals.FontListTxt).Width / 2)), Globals.L6_Output_Title_Pos.Y);
                    g.DrawString(PNumber, Globals.FontListTxt, BrushText, Globals.L6_Output_Title_Pos.X - (g.MeasureString(PNumber, Globals.FontListTxt).Width / 2), Globals.L6_Output_Title_Pos.Y + 18);
                } else {
                    // Outside Level 6 the name and program number share one left-aligned line,
                    // joined with " - P.".
                    g.DrawString(CH.CurrentOutputData.CurrentForm_Name + " - P." + CH.CurrentOutputData.Program_Number, Globals.FontTextTxt, BrushText, Globals.Output_Title_Pos.X, Globals.Output_Title_Pos.Y);
                }
            }
        }

        /// <summary>
        /// Same layout as Draw_Normal_Title, but always drawn from Channel_A's data with no
        /// combined-mode check.
        /// </summary>
        private void Draw_Pulson_Title() {

            if (FormMain.bLevel_6) {
                string PNumber = XmlData.Get_String(198) + " " + FormMain.Channel_A.CurrentOutputData.Program_Number;

                g.DrawString(FormMain.Channel_A.CurrentOutputData.CurrentForm_Name, Globals.FontListTxt, BrushText, (Globals.L6_Output_Title_Pos.X - (g.MeasureString(FormMain.Channel_A.CurrentOutputData.CurrentForm_Name, Globals.FontListTxt).Width / 2)), Globals.L6_Output_Title_Pos.Y);
                g.DrawString(PNumber, Globals.FontListTxt, BrushText, Globals.L6_Output_Title_Pos.X - (g.MeasureString(PNumber, Globals.FontListTxt).Width / 2), Globals.L6_Output_Title_Pos.Y + 18);
            } else {
                g.DrawString(FormMain.Channel_A.CurrentOutputData.CurrentForm_Name + " - P." + FormMain.Channel_A.CurrentOutputData.Program_Number, Globals.FontTextTxt, BrushText, Globals.Output_Title_Pos.X, Globals.Output_Title_Pos.Y);
            }

        }

        private void Draw_Normal_Treatment_Time() {
            // The defaults are the normal layout. Both text positions start 30 px right of and 10
            // px above the time icon, and Level 6 overrides them below.
            Font FontX = Globals.FontSuperBigTextTxt;
            Point TT_Icon_Pos = Globals.TT_Pos;
            Point TT_String_Pos = new Point(Globals.TT_Pos.X + 30, Globals.TT_Pos.Y - 10);
            Point Seq_TT_String_Pos = new Point(Globals.TT_Pos.X + 30, Globals.TT_Pos.Y - 10);

            // Level 6
            if (FormMain.bLevel_6) {
                FontX = Globals.FontUltraBigTextTxt;
                TT_Icon_Pos = Globals.L6_TT_Icon_Pos;
                // The total time is centred on L6_TT_String_Pos.X; the cast to int drops the
                // fraction of the half-width. The sequence time is centred on the same X, 48 px
                // lower, in the smaller list font.
                TT_String_Pos.X = Globals.L6_TT_String_Pos.X - ((int)(g.MeasureString(CH.CurrentOutputData.TreatmentTime_Tot, Globals.FontUltraBigTextTxt).Width / 2));
                TT_String_Pos.Y = Globals.L6_TT_String_Pos.Y;

                Seq_TT_String_Pos.X = Globals.L6_TT_String_Pos.X - ((int)(g.MeasureString(CH.CurrentOutputData.TreatmentTime_Seq, Globals.FontListTxt).Width / 2));
                Seq_TT_String_Pos.Y = Globals.L6_TT_String_Pos.Y + 48;
            }

            // Positions are computed first, then these early returns drop the time section:
            // channel B in CO or synchronic mode, LA with no probe, and alternating/sync with no
            // therapy on this channel.
            if (CH.ID == FormMain.Channel_ID.CH_B && (FormMain.bCO_Selected || FormMain.ELTMod.bEnable_Synchronic))
                return;

            if (CH.SelectedTherapyType == Channel.TherapyTypes.LA && FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.None)
                return;

            if (FormMain.bALT_Sync_Selected && CH.SelectedTherapyType == Channel.TherapyTypes.None)
                return;

            // L6
            if (FormMain.bLevel_6) {
                // When CurrentLevel is below 4, CO on channel A and ET draw the fixed 0.jpg image
                // from their large folder, read straight from disk rather than through the
                // Circle_1 cache. Every other case draws the cached Circle_1.
                if (CH.CurrentLevel < 4) {
                    if (FormMain.bCO_Selected && CH.ID == FormMain.Channel_ID.CH_A) {
                        g.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_Level6\\Progress_CO_Large\\0.jpg", false), Globals.L6_Circle_1_Pos.X, Globals.L6_Circle_1_Pos.Y);
                    } else if (CH.SelectedTherapyType == Channel.TherapyTypes.ET) {
                        g.DrawImage(Bitmaps.LoadPictureFromDisk("Pics_Level6\\Progress_ET_Large\\0.jpg", false), Globals.L6_Circle_1_Pos.X, Globals.L6_Circle_1_Pos.Y);
                    } else {
                        g.DrawImage(Circle_1, Globals.L6_Circle_1_Pos.X, Globals.L6_Circle_1_Pos.Y);
                    }
                } else {
                    g.DrawImage(Circle_1, Globals.L6_Circle_1_Pos.X, Globals.L6_Circle_1_Pos.Y);
                }
            }

            // L6
            if (Selected) {
                // The icon variant follows Selected, so it also reflects the combined modes
                // outside Level 6.
                g.DrawImage(Bitmaps.TT_Selected, TT_Icon_Pos.X, TT_Icon_Pos.Y);
            } else {
                g.DrawImage(Bitmaps.TT, TT_Icon_Pos.X, TT_Icon_Pos.Y);
            }

            // Blinking in Output Window... :-/
            if ((CH.CurrentOutputData.TreatmentTime_Blinking && FormMain.Blinking) | !CH.CurrentOutputData.TreatmentTime_Blinking) {
                g.DrawString(CH.CurrentOutputData.TreatmentTime_Tot, FontX, BrushText, TT_String_Pos.X, TT_String_Pos.Y);
                // Outside Level 6 the sequence time sits to the right of the total: X is TT_Pos.X
                // plus the total's width in FontSuperBigTextTxt plus 35, and 2 px below TT_Pos.Y.
                if (CH.CurrentOutputData.Show_Seq_Time) {
                    // L6
                    if (FormMain.bLevel_6) {
                        g.DrawString(CH.CurrentOutputData.TreatmentTime_Seq, Globals.FontListTxt, BrushText, Seq_TT_String_Pos.X, Seq_TT_String_Pos.Y);
                    } else
                        g.DrawString(CH.CurrentOutputData.TreatmentTime_Seq, Globals.FontListTxt, BrushText, Globals.TT_Pos.X + g.MeasureString(CH.CurrentOutputData.TreatmentTime_Tot, Globals.FontSuperBigTextTxt).Width + 35, Globals.TT_Pos.Y + 2);
                }
            }
        }

        /// <summary>
        /// Pulson time is drawn from Channel_A with no early returns or blinking, and Circle_1 is
        /// always used for the Level 6 circle.
        /// </summary>
        private void Draw_Pulson_Treatment_Time() {
            Font FontX = Globals.FontSuperBigTextTxt;
            Point TT_Icon_Pos = Globals.TT_Pos;
            Point TT_String_Pos = new Point(Globals.TT_Pos.X + 30, Globals.TT_Pos.Y - 10);

            // Level 6
            if (FormMain.bLevel_6) {
                FontX = Globals.FontUltraBigTextTxt;
                TT_Icon_Pos = Globals.L6_TT_Icon_Pos;
                TT_String_Pos.X = Globals.L6_TT_String_Pos.X - ((int)(g.MeasureString(FormMain.Channel_A.CurrentOutputData.TreatmentTime_Tot, Globals.FontUltraBigTextTxt).Width / 2));
                TT_String_Pos.Y = Globals.L6_TT_String_Pos.Y;
            }

            if (FormMain.bLevel_6) {
                g.DrawImage(Circle_1, Globals.L6_Circle_1_Pos.X, Globals.L6_Circle_1_Pos.Y);
            }

            // L6
            if (!FormMain.bLevel_6) {
                g.DrawImage(Bitmaps.TT_Selected, TT_Icon_Pos.X, TT_Icon_Pos.Y);
            } else {
                g.DrawImage(Bitmaps.TT, TT_Icon_Pos.X, TT_Icon_Pos.Y);
            }

            g.DrawString(FormMain.Channel_A.CurrentOutputData.TreatmentTime_Tot, FontX, BrushText, TT_String_Pos.X, TT_String_Pos.Y);
            // The sequence time appears only outside Level 6, placed just right of the total as in
            // the normal path.
            if (FormMain.Channel_A.CurrentOutputData.Show_Seq_Time && !FormMain.bLevel_6) {
                // L6
                g.DrawString(FormMain.Channel_A.CurrentOutputData.TreatmentTime_Seq, Globals.FontListTxt, BrushText, Globals.TT_Pos.X + g.MeasureString(FormMain.Channel_A.CurrentOutputData.TreatmentTime_Tot, Globals.FontSuperBigTextTxt).Width + 35, Globals.TT_Pos.Y + 2);
            }
        }

        /// <summary>
        /// Draws polarity, the CC/CV label and the intensity value and unit, using a bar outside
        /// Level 6 and the Circle_2 image in Level 6.
        /// </summary>
        private void Draw_ET() {
            // Value text uses ColorText4 outside Level 6, where it sits on the coloured bar, and
            // ColorText1 in Level 6.
            Brush TextBrush = new SolidBrush(Globals.ColorText4);
            Font CC_CV_Font = Globals.FontBigTextTxt;
            Font Intensity_Unit_Font = Globals.FontListTxt;
            Point CC_CV_Pos = Globals.CC_CV_Pos;
            Point Intensity_Value_Pos;
            Point Intensity_Unit_Pos;

            if (FormMain.bLevel_6) {
                TextBrush = new SolidBrush(Globals.ColorText1);
                CC_CV_Font = Globals.FontUltraBigTextTxt;
                Intensity_Unit_Font = Globals.FontSuperBigTextTxt;
                CC_CV_Pos = Globals.L6_CC_CV_Pos;
                // In Level 6 the value and unit are each centred on L6_Intensity_Pos.X, with the
                // unit 45 px below the value.
                Intensity_Value_Pos = new Point(Globals.L6_Intensity_Pos.X - (int)g.MeasureString(CH.CurrentOutputData.Intensity_Value, CC_CV_Font).Width / 2, Globals.L6_Intensity_Pos.Y);
                Intensity_Unit_Pos = new Point(Globals.L6_Intensity_Pos.X - (int)g.MeasureString(CH.CurrentOutputData.Intensity_Unit, Intensity_Unit_Font).Width / 2, Globals.L6_Intensity_Pos.Y + 45);
            } else {
                // Outside Level 6 the value starts 12 px into the bar, and the unit follows the
                // value's measured width plus 17 px.
                Intensity_Value_Pos = new Point(Globals.IntensityBar_Pos.X + 12, Globals.IntensityBar_Pos.Y - 1);
                Intensity_Unit_Pos = new Point((int)(Globals.IntensityBar_Pos.X + g.MeasureString(CH.CurrentOutputData.Intensity_Value, Globals.FontBigTextTxt).Width + 17), Globals.IntensityBar_Pos.Y + 7);
            }
            // In alternating/sync mode each channel shows the other channel's polarity and CC/CV
            // when that other channel has a therapy. Otherwise it shows its own.
            string CC_CV = CH.CurrentOutputData.CC_CV;
            if (FormMain.bALT_Sync_Selected && FormMain.Channel_A.SelectedTherapyType != Channel.TherapyTypes.None && CH.ID == FormMain.Channel_ID.CH_B) {
                // The Selection suffix makes the selected and unselected polarity sprites separate
                // files, so a change of selection changes the path and forces a reload.
                Current_Path_Polarity = "Pics_Output\\" + FormMain.Channel_A.CurrentOutputData.Polarity + Selection + ".jpg";
                CC_CV = FormMain.Channel_A.CurrentOutputData.CC_CV;
            } else if (FormMain.bALT_Sync_Selected && FormMain.Channel_B.SelectedTherapyType != Channel.TherapyTypes.None && CH.ID == FormMain.Channel_ID.CH_A) {
                Current_Path_Polarity = "Pics_Output\\" + FormMain.Channel_B.CurrentOutputData.Polarity + Selection + ".jpg";
                CC_CV = FormMain.Channel_B.CurrentOutputData.CC_CV;
            } else {
                Current_Path_Polarity = "Pics_Output\\" + CH.CurrentOutputData.Polarity + Selection + ".jpg";
            }

            // Same cache rule as the circles: the file is read only when the chosen channel's
            // polarity or the selection changes.
            if (Current_Path_Polarity != Previous_Path_Polarity) {
                Polarity = Bitmaps.LoadPictureFromDisk(Current_Path_Polarity, false);
            }
            Previous_Path_Polarity = Current_Path_Polarity;

            g.DrawImage(Polarity, Globals.Polarity_Pos.X, Globals.Polarity_Pos.Y);

            if (FormMain.bLevel_6 == false) {
                // The dark background fills the whole bar, then the therapy colour fills a
                // fraction of it: width 200 with IntensityBarLength 0.35 gives 70 px, with any
                // fraction truncated by the int cast.
                g.FillRectangle(IntensityBackground, Globals.IntensityBar_Pos.X, Globals.IntensityBar_Pos.Y, Globals.IntensityBar_Width, Globals.IntensityBar_Height);
                g.FillRectangle(TherapyColor, Globals.IntensityBar_Pos.X, Globals.IntensityBar_Pos.Y, (int)(CH.CurrentOutputData.IntensityBarLength * Globals.IntensityBar_Width), Globals.IntensityBar_Height);
            } else {
                // Level 6 shows Circle_2, whose file number Draw_Normal_Output derived from the
                // same IntensityBarLength.
                g.DrawImage(Circle_2, Globals.L6_Circle_2_Pos.X, Globals.L6_Circle_2_Pos.Y);
            }

            // CC_CV may come from the other channel, as set above, while the value and unit always
            // come from CH.
            g.DrawString(CC_CV, Globals.FontListTxt, BrushText, CC_CV_Pos.X, CC_CV_Pos.Y);
            g.DrawString(CH.CurrentOutputData.Intensity_Value, CC_CV_Font, TextBrush, Intensity_Value_Pos.X, Intensity_Value_Pos.Y);
            g.DrawString(CH.CurrentOutputData.Intensity_Unit, Intensity_Unit_Font, TextBrush, Intensity_Unit_Pos.X, Intensity_Unit_Pos.Y);
        }

        private void Draw_LA() {
            if (FormMain.bLevel_6) {
                // In Level 6 each row has a small label, the value 40 px right and 15 px higher in
                // a large font, and the unit 45 px plus the value's width from the label. Pav is
                // written in TherapyColor.
                g.DrawString("Eset:", Globals.FontListTxt, BrushText, Globals.L6_E_Set_Pos.X, Globals.L6_E_Set_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Eset_Value, Globals.FontSuperBigTextTxt, BrushText, Globals.L6_E_Set_Pos.X + 40, Globals.L6_E_Set_Pos.Y - 15);
                g.DrawString(CH.CurrentOutputData.Eset_Unit, Globals.FontListTxt, BrushText, Globals.L6_E_Set_Pos.X + 45 + g.MeasureString(CH.CurrentOutputData.Eset_Value, Globals.FontSuperBigTextTxt).Width, Globals.L6_E_Set_Pos.Y);

                g.DrawString("Etot:", Globals.FontListTxt, BrushText, Globals.L6_E_Tot_Pos.X, Globals.L6_E_Tot_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Etot_Value, Globals.FontSuperBigTextTxt, BrushText, Globals.L6_E_Tot_Pos.X + 40, Globals.L6_E_Tot_Pos.Y - 15);
                g.DrawString(CH.CurrentOutputData.Etot_Unit, Globals.FontListTxt, BrushText, Globals.L6_E_Tot_Pos.X + 45 + g.MeasureString(CH.CurrentOutputData.Etot_Value, Globals.FontSuperBigTextTxt).Width, Globals.L6_E_Tot_Pos.Y);

                g.DrawString("Pav:", Globals.FontListTxt, BrushText, Globals.L6_E_Pav_Pos.X, Globals.L6_E_Pav_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Pav_Value, Globals.FontSuperBigTextTxt, TherapyColor, Globals.L6_E_Pav_Pos.X + 40, Globals.L6_E_Pav_Pos.Y - 15);
                g.DrawString(CH.CurrentOutputData.Pav_Unit, Globals.FontListTxt, TherapyColor, Globals.L6_E_Pav_Pos.X + 45 + g.MeasureString(CH.CurrentOutputData.Pav_Value, Globals.FontSuperBigTextTxt).Width, Globals.L6_E_Pav_Pos.Y);
            } else {
                // Outside Level 6 every part uses FontTextTxt on one baseline, with the value 32
                // px and the unit 35 px plus the value's width from the label.
                g.DrawString("Eset:", Globals.FontTextTxt, BrushText, Globals.E_Set_Pos.X, Globals.E_Set_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Eset_Value, Globals.FontTextTxt, BrushText, Globals.E_Set_Pos.X + 32, Globals.E_Set_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Eset_Unit, Globals.FontTextTxt, BrushText, Globals.E_Set_Pos.X + 35 + g.MeasureString(CH.CurrentOutputData.Eset_Value, Globals.FontTextTxt).Width, Globals.E_Set_Pos.Y);

                g.DrawString("Etot:", Globals.FontTextTxt, BrushText, Globals.E_Tot_Pos.X, Globals.E_Tot_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Etot_Value, Globals.FontTextTxt, BrushText, Globals.E_Tot_Pos.X + 32, Globals.E_Tot_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Etot_Unit, Globals.FontTextTxt, BrushText, Globals.E_Tot_Pos.X + 35 + g.MeasureString(CH.CurrentOutputData.Etot_Value, Globals.FontTextTxt).Width, Globals.E_Tot_Pos.Y);

                g.DrawString("Pav:", Globals.FontTextTxt, BrushText, Globals.E_Pav_Pos.X, Globals.E_Pav_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Pav_Value, Globals.FontTextTxt, TherapyColor, Globals.E_Pav_Pos.X + 32, Globals.E_Pav_Pos.Y);
                g.DrawString(CH.CurrentOutputData.Pav_Unit, Globals.FontTextTxt, TherapyColor, Globals.E_Pav_Pos.X + 35 + g.MeasureString(CH.CurrentOutputData.Pav_Value, Globals.FontTextTxt).Width, Globals.E_Pav_Pos.Y);
            }

            // With any other probe value the path is left unchanged, and the sprite is hidden by
            // the check below.
            if (FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.Mono) {
                Current_Path_LaserType = "Pics_Output\\Mono" + Selection + ".jpg";
            } else if (FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe == LASModule.LaserProbes.Quad) {
                Current_Path_LaserType = "Pics_Output\\Quad" + Selection + ".jpg";
            }

            if (Current_Path_LaserType != Previous_Path_LaserType) {
                LaserType = Bitmaps.LoadPictureFromDisk(Current_Path_LaserType, false);
            }
            Previous_Path_LaserType = Current_Path_LaserType;

            if (FormMain.LASMod.CurrentLasInfo.Connected_LaserProbe != LASModule.LaserProbes.None) {
                g.DrawImage(LaserType, Globals.Accessory_Pos.X, Globals.Accessory_Pos.Y + 5);
            }

            // With LaserDetection set, a "T" is drawn beside the accessory, and Sounds.Loop_Wav_2
            // is set to true only while Selected. Every other case sets it false, so each redraw
            // re-decides the looping sound.
            if (CH.CurrentOutputData.LaserDetection == true) {
                g.DrawString("T", Globals.FontSuperBigTextTxt, BrushText, Globals.Accessory_Pos.X + 40, Globals.Accessory_Pos.Y - 5);
                // CODE START 17/05/2014 : Laser and Federal Law

                if (Selected) {
                    Sounds.Loop_Wav_2 = true;
                } else {
                    Sounds.Loop_Wav_2 = false;
                }
                // CODE END 17/05/2014 : Laser and Federal Law

            } else {
                // CODE START 17/05/2014 : Laser and Federal Law
                Sounds.Loop_Wav_2 = false;
                // CODE END 17/05/2014 : Laser and Federal Law
            }

        }

        /// <summary>
        /// Draws the US values: Ppk, contact level, ISet, the Level 6 duty cycle and circle, and
        /// the connected head sprite.
        /// </summary>
        private void Draw_US() {
            Point I_Set_Pos;
            Point I_Set_String_Pos;
            Point I_Set_Unit_Pos;
            Point Ppk_Pos;
            Point Ppk_String_Pos;
            Point Ppk_Unit_Pos;
            // Duty_Cycle_Pos gets a default because the normal layout never assigns it; the duty
            // image is drawn only in Level 6, where it is set.
            Point Duty_Cycle_Pos = new Point(0, 0);
            Point Contact_Level_Pos;

            Font Fonttxt;
            Font Font_X;

            // Level 6
            if (FormMain.bLevel_6) {
                Fonttxt = Globals.FontListTxt;
                Font_X = Globals.FontSuperBigTextTxt;

                if (FormMain.bCO_Selected) {
                    // Label, value and unit are each centred on the same X, at 10, 25 and 60 px
                    // below the reference Y. CO mode uses the CO reference points.
                    I_Set_Pos = new Point(Globals.L6_I_Set_CO_Pos.X - ((int)g.MeasureString("ISet:", Fonttxt).Width / 2), Globals.L6_I_Set_CO_Pos.Y + 10);
                    I_Set_String_Pos = new Point(Globals.L6_I_Set_CO_Pos.X - ((int)g.MeasureString(CH.CurrentOutputData.Iset, Font_X).Width / 2), Globals.L6_I_Set_CO_Pos.Y + 25);
                    I_Set_Unit_Pos = new Point(Globals.L6_I_Set_CO_Pos.X - ((int)g.MeasureString("W/cm²", Fonttxt).Width / 2), Globals.L6_I_Set_CO_Pos.Y + 60);

                    Ppk_Pos = Globals.L6_Ppk_CO_Pos;
                    // The Ppk value starts after the measured width of " Ppk:", whose leading
                    // space adds a gap, and sits 15 px higher for the larger font.
                    Ppk_String_Pos = new Point(Globals.L6_Ppk_CO_Pos.X + (int)g.MeasureString(" Ppk:", Fonttxt).Width, Globals.L6_Ppk_CO_Pos.Y - 15);
                    Ppk_Unit_Pos = new Point(Ppk_String_Pos.X + (int)g.MeasureString(" " + CH.CurrentOutputData.Pkp, Font_X).Width, Globals.L6_Ppk_CO_Pos.Y);

                    Contact_Level_Pos = Globals.L6_Contact_Level_CO_Pos;
                    Duty_Cycle_Pos = Globals.L6_Duty_Cycle_CO_Pos;
                } else {
                    I_Set_Pos = new Point(Globals.L6_I_Set_Pos.X - ((int)g.MeasureString("ISet:", Fonttxt).Width / 2), Globals.L6_I_Set_Pos.Y + 10);
                    I_Set_String_Pos = new Point(Globals.L6_I_Set_Pos.X - ((int)g.MeasureString(CH.CurrentOutputData.Iset, Font_X).Width / 2), Globals.L6_I_Set_Pos.Y + 25);
                    I_Set_Unit_Pos = new Point(Globals.L6_I_Set_Pos.X - ((int)g.MeasureString("W/cm²", Fonttxt).Width / 2), Globals.L6_I_Set_Pos.Y + 60);

                    Ppk_Pos = Globals.L6_Ppk_Pos;
                    Ppk_String_Pos = new Point(Globals.L6_Ppk_Pos.X + (int)g.MeasureString(" Ppk:", Fonttxt).Width, Globals.L6_Ppk_Pos.Y - 15);
                    Ppk_Unit_Pos = new Point(Ppk_String_Pos.X + (int)g.MeasureString(" " + CH.CurrentOutputData.Pkp, Font_X).Width, Globals.L6_Ppk_Pos.Y);

                    Contact_Level_Pos = Globals.L6_Contact_Level_Pos;
                    Duty_Cycle_Pos = Globals.L6_Duty_Cycle_Pos;
                }
            } else {
                Fonttxt = Globals.FontTextTxt;
                Font_X = Globals.FontBigTextTxt;

                // The normal layout uses fixed offsets: values 32 px right and 10 px up from their
                // label, units 72 px right on the label's line.
                I_Set_Pos = Globals.I_Set_Pos;
                I_Set_String_Pos = new Point(Globals.I_Set_Pos.X + 32, Globals.I_Set_Pos.Y - 10);
                I_Set_Unit_Pos = new Point(Globals.I_Set_Pos.X + 72, Globals.I_Set_Pos.Y);

                Ppk_Pos = Globals.Ppk_Pos;
                Ppk_String_Pos = new Point(Globals.Ppk_Pos.X + 32, Globals.Ppk_Pos.Y - 10);
                Ppk_Unit_Pos = new Point(Globals.Ppk_Pos.X + 72, Globals.Ppk_Pos.Y);

                Contact_Level_Pos = Globals.Contact_Level_Pos;
            }

            // CODE START 17/03/2014 : PPK Management
            g.DrawString("Ppk:", Fonttxt, BrushText, Ppk_Pos.X, Ppk_Pos.Y);
            g.DrawString(CH.CurrentOutputData.Pkp, Font_X, BrushText, Ppk_String_Pos.X, Ppk_String_Pos.Y);
            // The " W" unit is placed right after the measured Ppk value, on the Y taken from
            // Ppk_Unit_Pos.
            g.DrawString(" W", Fonttxt, BrushText, Ppk_String_Pos.X + g.MeasureString(CH.CurrentOutputData.Pkp, Font_X).Width, Ppk_Unit_Pos.Y);
            // CODE END 17/03/2014 : PPK Management

            // CODE START 18/03/2014 : Progress Management

            if (FormMain.bCO_Selected) {
                // In CO mode the duty cycle comes from Channel_A, and the contact level sprite
                // uses the CO_ prefix. Both still combine with USMod's ContactLevel and this
                // panel's Selection.
                Current_Path_Duty_Cycle = "Pics_Level6\\CO_Duty_" + FormMain.Channel_A.CurrentOutputData.Duty_Cycle + ".jpg";
                Current_Path_Contact_Level = "Pics_Output\\CO_" + FormMain.USMod.CurrentUSInfo.ContactLevel + Selection + ".jpg";
                if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Small) {
                    Current_Path_US_Head = "Pics_Output\\US_Small" + Selection + ".jpg";
                } else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large) {
                    Current_Path_US_Head = "Pics_Output\\US_Large" + Selection + ".jpg";
                }
            } else {
                // Outside CO, bIsPH picks the PH duty and contact pictures, and otherwise the US
                // ones are used, both from this channel's data.
                if (CH.FormTreatment.bIsPH) {
                    Current_Path_Duty_Cycle = "Pics_Level6\\PH_Duty_" + CH.CurrentOutputData.Duty_Cycle + ".jpg";
                    Current_Path_Contact_Level = "Pics_Output\\PH_" + FormMain.USMod.CurrentUSInfo.ContactLevel + Selection + ".jpg";
                } else {
                    Current_Path_Duty_Cycle = "Pics_Level6\\US_Duty_" + CH.CurrentOutputData.Duty_Cycle + ".jpg";
                    Current_Path_Contact_Level = "Pics_Output\\US_" + FormMain.USMod.CurrentUSInfo.ContactLevel + Selection + ".jpg";
                }
                if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Small) {
                    Current_Path_US_Head = "Pics_Output\\US_Small" + Selection + ".jpg";
                } else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large) {
                    Current_Path_US_Head = "Pics_Output\\US_Large" + Selection + ".jpg";
                }
            }

            // Three cached slots use the same rule as the circles: a file is read only when its
            // built path changes.
            if (Current_Path_Duty_Cycle != Previous_Path_Duty_Cycle) {
                Duty_Cycle = Bitmaps.LoadPictureFromDisk(Current_Path_Duty_Cycle, false);
            }
            Previous_Path_Duty_Cycle = Current_Path_Duty_Cycle;

            if (Current_Path_Contact_Level != Previous_Path_Contact_Level) {
                Contact_Level = Bitmaps.LoadPictureFromDisk(Current_Path_Contact_Level, false);
            }
            Previous_Path_Contact_Level = Current_Path_Contact_Level;

            if (Current_Path_US_Head != Previous_Path_US_Head) {
                US_Head = Bitmaps.LoadPictureFromDisk(Current_Path_US_Head, false);
            }
            Previous_Path_US_Head = Current_Path_US_Head;

            if (FormMain.bLevel_6) {
                // The duty cycle picture appears only in the Level 6 layout.
                g.DrawImage(Duty_Cycle, Duty_Cycle_Pos.X, Duty_Cycle_Pos.Y);
            }

            g.DrawImage(Contact_Level, Contact_Level_Pos.X, Contact_Level_Pos.Y);

            if (FormMain.bLevel_6) {
                if (FormMain.bCO_Selected) {
                    // The Level 6 US circle reuses Circle_2, built from ISet_Percentage in
                    // Draw_Normal_Output, at the CO or the US/PH position.
                    g.DrawImage(Circle_2, Globals.L6_Circle_3_CO_Pos.X, Globals.L6_Circle_3_CO_Pos.Y);
                } else {
                    g.DrawImage(Circle_2, Globals.L6_Circle_2_US_PH_Pos.X, Globals.L6_Circle_2_US_PH_Pos.Y);
                }
            }

            g.DrawString("ISet:", Fonttxt, BrushText, I_Set_Pos.X, I_Set_Pos.Y);
            g.DrawString(CH.CurrentOutputData.Iset, Font_X, BrushText, I_Set_String_Pos.X, I_Set_String_Pos.Y);
            g.DrawString("W/cm²", Fonttxt, BrushText, I_Set_Unit_Pos.X, I_Set_Unit_Pos.Y);

            // CODE END 18/03/2014 : Progress Management

            // Head used
            if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH != USModule.USHeads.None) {
                // The head sprite is drawn only with a connected head, which also hides an
                // outdated US_Head left from an earlier head.
                g.DrawImage(US_Head, Globals.Accessory_Pos.X, Globals.Accessory_Pos.Y);
            }
        }

        /// <summary>
        /// Same drawing as Draw_US for the Pulson active panel, always from Channel_A's data and
        /// with no CO layout.
        /// </summary>
        private void Draw_Pulson_US() {
            Point I_Set_Pos;
            Point I_Set_String_Pos;
            Point I_Set_Unit_Pos;
            Point Ppk_Pos;
            Point Ppk_String_Pos;
            Point Ppk_Unit_Pos;
            Point Duty_Cycle_Pos = new Point(0, 0);
            Point Contact_Level_Pos;

            Font Fonttxt;
            Font Font_X;

            // Level 6
            if (FormMain.bLevel_6) {
                // Selection is overwritten here: no suffix in Level 6, and "_Selected" outside it,
                // since the Pulson panel counts as selected there. Draw_Normal_Output resets the
                // field on its next call.
                Selection = "";
                Fonttxt = Globals.FontListTxt;
                Font_X = Globals.FontSuperBigTextTxt;

                I_Set_Pos = new Point(Globals.L6_I_Set_Pos.X - ((int)g.MeasureString("ISet:", Fonttxt).Width / 2), Globals.L6_I_Set_Pos.Y + 10);
                I_Set_String_Pos = new Point(Globals.L6_I_Set_Pos.X - ((int)g.MeasureString(FormMain.Channel_A.CurrentOutputData.Iset, Font_X).Width / 2), Globals.L6_I_Set_Pos.Y + 25);
                I_Set_Unit_Pos = new Point(Globals.L6_I_Set_Pos.X - ((int)g.MeasureString("W/cm²", Fonttxt).Width / 2), Globals.L6_I_Set_Pos.Y + 60);

                Ppk_Pos = Globals.L6_Ppk_Pos;
                Ppk_String_Pos = new Point(Globals.L6_Ppk_Pos.X + (int)g.MeasureString(" Ppk:", Fonttxt).Width, Globals.L6_Ppk_Pos.Y - 15);
                Ppk_Unit_Pos = new Point(Ppk_String_Pos.X + (int)g.MeasureString(" " + FormMain.Channel_A.CurrentOutputData.Pkp, Font_X).Width, Globals.L6_Ppk_Pos.Y);

                Contact_Level_Pos = Globals.L6_Contact_Level_Pos;
                Duty_Cycle_Pos = Globals.L6_Duty_Cycle_Pos;
            } else {
                // CODE START 09/06/2014 : Pulson Normal Selected Buttons
                Selection = "_Selected";
                // CODE END 09/06/2014 : Pulson Normal Selected Buttons

                Fonttxt = Globals.FontTextTxt;
                Font_X = Globals.FontBigTextTxt;

                I_Set_Pos = Globals.I_Set_Pos;
                I_Set_String_Pos = new Point(Globals.I_Set_Pos.X + 32, Globals.I_Set_Pos.Y - 10);
                I_Set_Unit_Pos = new Point(Globals.I_Set_Pos.X + 72, Globals.I_Set_Pos.Y);

                Ppk_Pos = Globals.Ppk_Pos;
                Ppk_String_Pos = new Point(Globals.Ppk_Pos.X + 32, Globals.Ppk_Pos.Y - 10);
                Ppk_Unit_Pos = new Point(Globals.Ppk_Pos.X + 72, Globals.Ppk_Pos.Y);

                Contact_Level_Pos = Globals.Contact_Level_Pos;
            }

            // CODE START 17/03/2014 : PPK Management
            g.DrawString("Ppk:", Fonttxt, BrushText, Ppk_Pos.X, Ppk_Pos.Y);
            g.DrawString(FormMain.Channel_A.CurrentOutputData.Pkp, Font_X, BrushText, Ppk_String_Pos.X, Ppk_String_Pos.Y);
            g.DrawString(" W", Fonttxt, BrushText, Ppk_String_Pos.X + g.MeasureString(FormMain.Channel_A.CurrentOutputData.Pkp, Font_X).Width, Ppk_Unit_Pos.Y);
            // CODE END 17/03/2014 : PPK Management

            // CODE START 18/03/2014 : Progress Management
            if (FormMain.Channel_A.FormTreatment.bIsPH) {
                // bIsPH on Channel_A picks the PH duty and contact pictures, and otherwise the US
                // ones are used.
                Current_Path_Duty_Cycle = "Pics_Level6\\PH_Duty_" + FormMain.Channel_A.CurrentOutputData.Duty_Cycle + ".jpg";
                Current_Path_Contact_Level = "Pics_Output\\PH_" + FormMain.USMod.CurrentUSInfo.ContactLevel + Selection + ".jpg";
            } else {
                Current_Path_Duty_Cycle = "Pics_Level6\\US_Duty_" + FormMain.Channel_A.CurrentOutputData.Duty_Cycle + ".jpg";
                Current_Path_Contact_Level = "Pics_Output\\US_" + FormMain.USMod.CurrentUSInfo.ContactLevel + Selection + ".jpg";
            }

            if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Small) {
                Current_Path_US_Head = "Pics_Output\\US_Small" + Selection + ".jpg";
            } else if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH == USModule.USHeads.Large) {
                Current_Path_US_Head = "Pics_Output\\US_Large" + Selection + ".jpg";
            }

            // Same cache rule as in Draw_US, so alternating between the two methods reuses a
            // bitmap whenever the paths match.
            if (Current_Path_Duty_Cycle != Previous_Path_Duty_Cycle) {
                Duty_Cycle = Bitmaps.LoadPictureFromDisk(Current_Path_Duty_Cycle, false);
            }
            Previous_Path_Duty_Cycle = Current_Path_Duty_Cycle;

            if (Current_Path_Contact_Level != Previous_Path_Contact_Level) {
                Contact_Level = Bitmaps.LoadPictureFromDisk(Current_Path_Contact_Level, false);
            }
            Previous_Path_Contact_Level = Current_Path_Contact_Level;

            if (Current_Path_US_Head != Previous_Path_US_Head) {
                US_Head = Bitmaps.LoadPictureFromDisk(Current_Path_US_Head, false);
            }
            Previous_Path_US_Head = Current_Path_US_Head;

            if (FormMain.bLevel_6) {
                g.DrawImage(Duty_Cycle, Duty_Cycle_Pos.X, Duty_Cycle_Pos.Y);
            }

            g.DrawImage(Contact_Level, Contact_Level_Pos.X, Contact_Level_Pos.Y);

            if (FormMain.bLevel_6) {
                // The Level 6 circle uses Circle_2, which Draw_Pulson_Output built from
                // Channel_A's ISet_Percentage.
                g.DrawImage(Circle_2, Globals.L6_Circle_2_US_PH_Pos.X, Globals.L6_Circle_2_US_PH_Pos.Y);
            }

            g.DrawString("ISet:", Fonttxt, BrushText, I_Set_Pos.X, I_Set_Pos.Y);
            g.DrawString(FormMain.Channel_A.CurrentOutputData.Iset, Font_X, BrushText, I_Set_String_Pos.X, I_Set_String_Pos.Y);
            g.DrawString("W/cm²", Fonttxt, BrushText, I_Set_Unit_Pos.X, I_Set_Unit_Pos.Y);

            // CODE END 18/03/2014 : Progress Management

            // Head used
            if (FormMain.USMod.CurrentUSInfo.Connected_USHead_Active_CH != USModule.USHeads.None) {
                g.DrawImage(US_Head, Globals.Accessory_Pos.X, Globals.Accessory_Pos.Y);
            }
        }

        private void Draw_Normal_Warning_Advice() {
            // The advice bar sits directly above the warning bar. With image height 240 and
            // Message_Height 20, advice starts at 199 and the warning at 220, and each bar is
            // skipped when its text is empty.
            int Pos_Y = mImage.Height - (2 * Globals.Message_Height) - 1;
            if (CH.CurrentOutputData.Advice != "") {
                // The advice bar always uses fixed colours, whatever the therapy.
                g.FillRectangle(new SolidBrush(Globals.Color_Advice_Background), 0, Pos_Y, mImage.Width, Globals.Message_Height);
                g.DrawImage(Bitmaps.Advice, 5, Pos_Y + 4);
                g.DrawString(CH.CurrentOutputData.Advice, Globals.FontTextTxt, new SolidBrush(Globals.ColorText1), 25, Pos_Y + 4);
            }

            Pos_Y = mImage.Height - Globals.Message_Height;
            if (CH.CurrentOutputData.Warning != "") {
                // The warning bar takes TherapyColor, Warning and BrushWarningText from the
                // therapy branch, so it matches the active therapy's colours.
                g.FillRectangle(TherapyColor, 0, Pos_Y, mImage.Width, Globals.Message_Height);
                g.DrawImage(Warning, 5, Pos_Y + 4);
                g.DrawString(CH.CurrentOutputData.Warning, Globals.FontTextTxt, BrushWarningText, 25, Pos_Y + 4);
            }
        }

        /// <summary>
        /// Same two-bar layout as Draw_Normal_Warning_Advice, using Channel_A's advice and warning
        /// texts.
        /// </summary>
        private void Draw_Pulson_Warning_Advice() {
            int Pos_Y = mImage.Height - (2 * Globals.Message_Height) - 1;
            if (FormMain.Channel_A.CurrentOutputData.Advice != "") {
                g.FillRectangle(new SolidBrush(Globals.Color_Advice_Background), 0, Pos_Y, mImage.Width, Globals.Message_Height);
                g.DrawImage(Bitmaps.Advice, 5, Pos_Y + 4);
                g.DrawString(FormMain.Channel_A.CurrentOutputData.Advice, Globals.FontTextTxt, new SolidBrush(Globals.ColorText1), 25, Pos_Y + 4);
            }

            Pos_Y = mImage.Height - Globals.Message_Height;
            if (FormMain.Channel_A.CurrentOutputData.Warning != "") {
                g.FillRectangle(TherapyColor, 0, Pos_Y, mImage.Width, Globals.Message_Height);
                g.DrawImage(Warning, 5, Pos_Y + 4);
                g.DrawString(FormMain.Channel_A.CurrentOutputData.Warning, Globals.FontTextTxt, BrushWarningText, 25, Pos_Y + 4);
            }
        }
    }
}
