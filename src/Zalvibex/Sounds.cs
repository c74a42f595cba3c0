using System.Media;

namespace Zalvibex
{
  public static class Sounds
  {
    /// <summary>
    /// Sets the paths, each player loading its file on the first Play, and the stored volume.
    /// </summary>
    public static void Set_Sound_Files() // Place after Load_All
    {
      Wav_1.SoundLocation = Globals.SoundsDir + @"WAV1.wav";
      Wav_2.SoundLocation = Globals.SoundsDir + @"WAV2.wav";
      Wav_3.SoundLocation = Globals.SoundsDir + @"WAV3.wav";
      Wav_4.SoundLocation = Globals.SoundsDir + @"WAV4.wav";
      Wav_5.SoundLocation = Globals.SoundsDir + @"WAV5.wav";
      Application.waveOutSetVolume(System.IntPtr.Zero, Volumes[XmlData.SoftwareParams.Par[0].Sound_Volume]);
    }

    public static int[] Volumes = new int[6] { 0, 0x33333333, 0x66666666, -(0x66666667), -(0x33333334), -1, };

    /// <summary> If true, WAV_1 can play that one time after enabling sound via Tools menu: 'Enable sound'.
    /// Is set false when played.</summary>
    public static bool Enable_Wav_1 = true;
    /// <summary> If true, WAV_2 keeps on playing until set to false.</summary>
    public static bool Loop_Wav_2 = false;
    /// <summary> If true, (ET closed at breath) WAV_4 plays regularly until set to false - overrules Wav_2 </summary>
    public static bool Loop_Wav_4_ET = false;
    /// <summary> If true, (Unv closed at breath) WAV_4 plays regularly until set to false - overrules Wav_2(and 4) </summary>
    public static bool Loop_Wav_4_US = false;
    /// <summary> If true, (Water in A or B) WAV_4 plays regularly until set to false - overrules Wav_2(and 4) </summary>
    public static bool Loop_Wav_4_H2O = false;
    /// <summary> If true, (Unv not connected) WAV_4 plays regularly until set to false - overrules Wav_2(and 4) </summary>
    public static bool Loop_Wav_4_NO_US = false;
    /// <summary> If true, (Wrong Lung Adapter) WAV_4 plays regularly until set to false - overrules Wav_2(and 4) </summary>
    public static bool Loop_Wav_4_WRONG_LA = false;
    /// <summary> If true, (No Lung Adapter) WAV_4 plays regularly until set to false - overrules Wav_2(and 4) </summary>
    public static bool Loop_Wav_4_NO_LA = false;
    /// <summary> With end-of-test the WAV_5's number of plays. Decrease 1 each 2 seconds till 0. 3 will play until EOT stops.</summary>
    public static byte Loop_Wav_5 = 0;

    public static SoundPlayer Wav_1 = new SoundPlayer();
    public static SoundPlayer Wav_2 = new SoundPlayer();
    public static SoundPlayer Wav_3 = new SoundPlayer();
    public static SoundPlayer Wav_4 = new SoundPlayer();
    public static SoundPlayer Wav_5 = new SoundPlayer();

    /// <summary>
    /// Nothing plays while the stored volume is zero; numbers outside 1 to 5 are ignored.
    /// </summary>
    public static void PlaySound(byte WavNr)
    {
      if (XmlData.SoftwareParams.Par[0].Sound_Volume != 0)
      {        
        switch (WavNr)
        {
          case 1: // on a disabled item
            // Wav 1 plays once only; it stays silent until Enable_Wav_1 is set true again.
            if (XmlData.SoftwareParams.Par[0].Sound_Dis_Item && Enable_Wav_1)
            {
              Wav_1.Play();
              Enable_Wav_1 = false; // restart with menu command
            }
            break;
          case 2: // on in-breath (Looping - possibly disabled)
            // Wav 2 also needs its own sound setting on; Wav 3 and 4 need only a nonzero volume.
            if (XmlData.SoftwareParams.Par[0].Sound_LA_Eye)
              Wav_2.Play();
            break;
          case 3: // on alarm (not looping)
            Wav_3.Play();
            break;
          case 4: // on insufficiency breath (Looping)
            Wav_4.Play();
            break;
          case 5: //on end-of-test (Looping - possibly disabled)
            if (XmlData.SoftwareParams.Par[0].Sound_EOT)
              Wav_5.Play();
            break;
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Same as PlaySound but skips the per-sound settings and the one-shot flag, so each tone can
    /// be tried.
    /// </summary>
    public static void TestSound(byte WavNr)
    {
      if (XmlData.SoftwareParams.Par[0].Sound_Volume != 0)
        switch (WavNr)
        {
          case 1: // on a disabled item
            Wav_1.Play();
            break;
          case 2: // on in-breath (Looping - possibly disabled)
            Wav_2.Play();
            break;
          case 3: // on alarm (not looping)
            Wav_3.Play();
            break;
          case 4: // on insufficiency breath (Looping)
            Wav_4.Play();
            break;
          case 5: //on end-of-test (Looping - possibly disabled)
            Wav_5.Play();
            break;
          default:
            break;
        }
    }

    /// <summary>
    /// Starts at once on first use of the class and ticks every 2000 ms on a thread-pool thread, so
    /// the Loop flags are read off the UI thread.
    /// </summary>
    private static System.Threading.Timer LoopTimer =  new System.Threading.Timer( LoopTimer_Tick, null, 0, 2000 );

    private static void LoopTimer_Tick(object stateInfo)
    {
      // Any Wav 4 condition wins over Wav 2 within one tick; ET and US count only with their own
      // setting, the others always.
      if( (Loop_Wav_4_ET && XmlData.SoftwareParams.Par[0].Sound_ET_BC) || 
          (Loop_Wav_4_US && XmlData.SoftwareParams.Par[0].Sound_US_BC) ||
          Loop_Wav_4_H2O || Loop_Wav_4_NO_US || Loop_Wav_4_WRONG_LA || Loop_Wav_4_NO_LA ) //If in-breath (with volume), play WAV_4 (overrules Wav_2)
          PlaySound(4);
      else if (Loop_Wav_2)  //If in-breath (with volume), play WAV_2
          PlaySound(2);

      // Each tick plays once and counts down: starting at 3 gives plays at 0, 2 and 4 seconds,
      // then stops at 0.
      if (Loop_Wav_5 > 0 )  // always plays while EOT, decreasing every 2 seconds; Counter: 3, 2, 1, 0.
      {
          PlaySound(5);
          Loop_Wav_5--;
      }
    }

  }//End of Class Sounds

}//End of Namespace Zalvibex
