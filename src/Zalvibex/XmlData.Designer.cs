using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Schema;
using Zalvibex.Datafiles;
using static Zalvibex.Datafiles.Programs;

namespace Zalvibex
{
    public static class XmlData
    {
        public static DeviceInfo DeviceInfo;
        public static SoftwareParams SoftwareParams;
        public static ErrorHistory ErrorHistory;
        public static Strings XMLStrings;
        public static Help_Strings XMLHelpStrings;
        public static AnatomicalLib XMLAnatomicalLib;
        public static Indications XMLIndications;
        public static Objectives XMLObjectives;
        public static Diagnostics XMLDiagnostics;
        public static BodyAreaIndications XMLBodyAreaIndications;
        public static Cellular XMLCellular;
        public static Therapies XMLTherapies;
        public static ParameterPositions XMLParameterPositions;
        public static NMESCoordinates XMLNMESCoordinates;
        public static SpecialParameterPositions XMLSpecialParameterPositions;
        public static ProgramParameters XMLProgramParameters;
        public static SpecialParameters XMLSpecialParameters;
        public static ElektrodePlacements XMLElektrodePlacements;
        public static Settings XMLSettings;
        public static ContraIndications XMLContraIndications;

        #region "device info, software params, error history"

        public static void Read_Device_Info_File()
        {
            DeviceInfo = new DeviceInfo();
            try
            {
                DeviceInfo.ReadXml(Globals.CustomDir + "DeviceInfo.xml");
            }
            catch
            {
                DeviceInfo._Device.Add_DeviceRow(0);
                Write_Device_Info_File();
            }
        }

        public static void Write_Device_Info_File()
        {
            DeviceInfo.AcceptChanges();
            if (System.IO.Directory.Exists(Globals.CustomDir) == false)
                System.IO.Directory.CreateDirectory(Globals.CustomDir);
            DeviceInfo.WriteXml(Globals.CustomDir + "DeviceInfo.xml");
        }

        public static void Read_Error_History_File()
        {
            ErrorHistory = new ErrorHistory();
            try
            {
                ErrorHistory.ReadXml(Globals.CustomDir + "ErrorHistory.xml");
            }
            catch
            {
                if (System.IO.File.Exists(Globals.CustomDir + "ErrorHistory.xml") == true) System.IO.File.Delete(Globals.CustomDir + "ErrorHistory.xml");
            }
        }

        public static void Write_Error_History_File()
        {
            ErrorHistory.AcceptChanges();
            if (System.IO.Directory.Exists(Globals.CustomDir) == false)
                System.IO.Directory.CreateDirectory(Globals.CustomDir);
            ErrorHistory.WriteXml(Globals.CustomDir + "ErrorHistory.xml");
        }

        public static void Read_Software_Parameter_File()
        {
            SoftwareParams = new SoftwareParams();
            try
            {
                SoftwareParams.ReadXml(Globals.CustomDir + "SoftwareParams.xml");
            }
            catch
            {
                SoftwareParams.Par.AddParRow(true, 2, 2, false, 0, 2, true, true, true, false, false, false, false, false, false, false, false, "", "", "1234", false, 0, 2, 2, 2, 50, 1, 1, 2);
                Write_Software_Parameter_File();
            }
        }

        public static void Write_Software_Parameter_File()
        {
            SoftwareParams.AcceptChanges();
            if (System.IO.Directory.Exists(Globals.CustomDir) == false)
                System.IO.Directory.CreateDirectory(Globals.CustomDir);
            SoftwareParams.WriteXml(Globals.CustomDir + "SoftwareParams.xml");
        }

        public static void Delete_Software_Parameter_File()
        {
            try
            {
                if (System.IO.File.Exists(Globals.CustomDir + "SoftwareParams.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "SoftwareParams.xml");
            }
            catch
            {
            }
        }

        public static void Delete_Device_Info_File()
        {
            try
            {
                if (System.IO.File.Exists(Globals.CustomDir + "DeviceInfo.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "DeviceInfo.xml");
            }
            catch
            {
            }
        }

        #endregion "device info, software params, error history"

        public static void Clear_Error_History()
        {
            ErrorHistory.Clear();
            ErrorHistory.AcceptChanges();
            Write_Error_History_File();
        }

        public static void Read_Settings_File()
        {
            XMLSettings = new Settings();
            XMLSettings.ReadXml(Globals.DatafilesDir + "Settings.xml");
        }

        #region "Read/Write Programs"

        public static Programs XMLPrograms;
        public static Programs XMLCustomPrograms;
        public static Programs XMLSharedPrograms;
        public static Programs XMLDiagnosticsPrograms;

        public static void Read_Programs_File()
        {
            XMLPrograms = new Programs();
            XMLPrograms.ReadXml(Globals.DatafilesDir + "Programs.xml");

            XMLCustomPrograms = new Programs();
            XMLSharedPrograms = new Programs();
            XMLDiagnosticsPrograms = new Programs();
            try
            {
                XMLCustomPrograms.ReadXml(Globals.CustomDir + "CustomPrograms.xml");
            }
            catch
            {
                try
                {
                    if (System.IO.File.Exists(Globals.CustomDir + "CustomPrograms.xml") == true)
                        System.IO.File.Delete(Globals.CustomDir + "CustomPrograms.xml");
                }
                catch
                {
                }
            }
            try
            {
                XMLSharedPrograms.ReadXml(Globals.CustomDir + "SharedPrograms.xml");
            }
            catch
            {
                try
                {
                    if (System.IO.File.Exists(Globals.CustomDir + "SharedPrograms.xml") == true)
                        System.IO.File.Delete(Globals.CustomDir + "SharedPrograms.xml");
                }
                catch
                {
                }
            }
            try
            {
                XMLDiagnosticsPrograms.ReadXml(Globals.CustomDir + "DiagnosticsPrograms.xml");
            }
            catch
            {
                try
                {
                    if (System.IO.File.Exists(Globals.CustomDir + "DiagnosticsPrograms.xml") == true)
                        System.IO.File.Delete(Globals.CustomDir + "DiagnosticsPrograms.xml");
                }
                catch
                {
                }
            }
        }
        public static void Restore_Default_Programs_File()
        {
            try
            {
                if (System.IO.File.Exists(Globals.DatafilesDir + "Programs_Default.xml") == true)
                {
                    System.IO.File.Delete(Globals.DatafilesDir + "Programs.xml");
                    System.IO.File.Copy(Globals.DatafilesDir + "Programs_Default.xml", Globals.DatafilesDir + "Programs.xml");
                }
            }
            catch
            {
                throw;
            }
        }

        public static void Import_Shared_Programs()
        {
            Programs AllSharedPrograms = new Programs();
            switch (Globals.Current_Device_Type)
            {
                case Globals.DeviceType.Combi:
                    System.IO.File.Copy(@"\USB HD\SharedPrograms.xml", Globals.CustomDir + "SharedPrograms.xml", true);
                    break;
                case Globals.DeviceType.Duo:
                    AllSharedPrograms.ReadXml(@"\USB HD\SharedPrograms.xml");
                    for (int i = AllSharedPrograms.Program.Count - 1; i >= 0; i += -1)
                    {
                        if (AllSharedPrograms.Program[i].GetSequenceRows()[0].Ther >= 40 || AllSharedPrograms.Program[i].GetSequenceRows()[0].Ther == 35)
                        {
                            AllSharedPrograms.Program[i].GetSequenceRows()[0].Delete();
                            AllSharedPrograms.Program[i].Delete();
                        }
                    }
                    AllSharedPrograms.AcceptChanges();
                    AllSharedPrograms.WriteXml(Globals.CustomDir + "SharedPrograms.xml");
                    break;
                case Globals.DeviceType.Pulson:
                    AllSharedPrograms.ReadXml(@"\USB HD\SharedPrograms.xml");
                    for (int i = AllSharedPrograms.Program.Count - 1; i >= 0; i += -1)
                    {
                        if (AllSharedPrograms.Program[i].GetSequenceRows()[0].Ther != 40)
                        {
                            AllSharedPrograms.Program[i].GetSequenceRows()[0].Delete();
                            AllSharedPrograms.Program[i].Delete();
                        }
                    }
                    AllSharedPrograms.AcceptChanges();
                    AllSharedPrograms.WriteXml(Globals.CustomDir + "SharedPrograms.xml");
                    break;
            }
            AllSharedPrograms.Dispose();
        }

        public static void Write_CustomProgram_File()
        {
            if (System.IO.Directory.Exists(Globals.CustomDir) == false)
                System.IO.Directory.CreateDirectory(Globals.CustomDir);

            try
            {
                XMLCustomPrograms.WriteXml(Globals.CustomDir + "CustomPrograms.xml");
            }
            catch
            {
                throw;
            }
        }
        public static void Write_SharedProgram_File()
        {
            if (System.IO.Directory.Exists(Globals.CustomDir) == false)
                System.IO.Directory.CreateDirectory(Globals.CustomDir);

            try
            {
                XMLSharedPrograms.WriteXml(Globals.CustomDir + "SharedPrograms.xml");
            }
            catch
            {
                throw;
            }
        }
        public static void Write_DiagnosticProgram_File()
        {
            if (System.IO.Directory.Exists(Globals.CustomDir) == false)
                System.IO.Directory.CreateDirectory(Globals.CustomDir);

            try
            {
                XMLDiagnosticsPrograms.WriteXml(Globals.CustomDir + "DiagnosticsPrograms.xml");
            }
            catch
            {
                throw;
            }
        }

        public static void Write_DefaultProgram_File()
        {
            try
            {
                XMLPrograms.WriteXml(Globals.DatafilesDir + "Programs.xml");
            }
            catch
            {
                throw;
            }
        }

        public static void Clear_Own_Programs()
        {
            int Anz = XMLCustomPrograms.Program.Count;
            for (int i = Anz - 1; i >= 0; i += -1)
            {
                if (XMLCustomPrograms.Program[i].CustomProgramType == "OwnProgram" && XMLCustomPrograms.Program[i].ID <= 1500)
                {
                    for (int j = 0; j < XMLCustomPrograms.Program[i].GetSequenceRows().Length; j++)
                        XMLCustomPrograms.Program[i].GetSequenceRows()[j].Delete();
                    XMLCustomPrograms.Program[i].Delete();
                }
            }
            XMLCustomPrograms.AcceptChanges();
            Write_CustomProgram_File();
        }

        public static void Clear_Favourites_Programs()
        {
            int Anz = XMLCustomPrograms.Program.Count;
            for (int i = Anz - 1; i >= 0; i += -1)
            {
                if (XMLCustomPrograms.Program[i].CustomProgramType == "Favourites" && XMLCustomPrograms.Program[i].ID <= 1500)
                {
                    for (int j = 0; j < XMLCustomPrograms.Program[i].GetSequenceRows().Length; j++)
                        XMLCustomPrograms.Program[i].GetSequenceRows()[j].Delete();
                    XMLCustomPrograms.Program[i].Delete();
                }
            }
            XMLCustomPrograms.AcceptChanges();
            Write_CustomProgram_File();
        }

        public static void Clear_Diagnostics_Results()
        {
            XMLDiagnosticsPrograms.Clear();
            XMLDiagnosticsPrograms.AcceptChanges();
            try
            {
                if (System.IO.File.Exists(Globals.CustomDir + "DiagnosticsPrograms.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "DiagnosticsPrograms.xml");
            }
            catch
            {
            }
        }

        public static void Clear_Sequential_Results()
        {
            for (int i = XMLCustomPrograms.Program.Count - 1; i >= 0; i += -1)
            {
                if (XMLCustomPrograms.Program[i].ID > 1500)
                {
                    for (int j = 0; j < XMLCustomPrograms.Program[i].GetSequenceRows().Length; j++)
                        XMLCustomPrograms.Program[i].GetSequenceRows()[j].Delete();
                    XMLCustomPrograms.Program[i].Delete();
                }
            }
            XMLCustomPrograms.AcceptChanges();
            Write_CustomProgram_File();
        }

        public static void Clear_Shared_Programs()
        {
            XMLSharedPrograms.Clear();
            XMLSharedPrograms.AcceptChanges();
            try
            {
                if (System.IO.File.Exists(Globals.CustomDir + "SharedPrograms.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "SharedPrograms.xml");
            }
            catch
            {
            }
        }

        public static void Clear_Complete_Memory()
        {
            XMLCustomPrograms.Clear();
            XMLCustomPrograms.AcceptChanges();
            XMLSharedPrograms.Clear();
            XMLSharedPrograms.AcceptChanges();
            XMLDiagnosticsPrograms.Clear();
            XMLDiagnosticsPrograms.AcceptChanges();
            try
            {
                if (System.IO.File.Exists(Globals.CustomDir + "CustomPrograms.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "CustomPrograms.xml");
                if (System.IO.File.Exists(Globals.CustomDir + "SharedPrograms.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "SharedPrograms.xml");
                if (System.IO.File.Exists(Globals.CustomDir + "DiagnosticsPrograms.xml") == true)
                    System.IO.File.Delete(Globals.CustomDir + "DiagnosticsPrograms.xml");
            }
            catch
            {
            }
        }

        public enum CustomProgramTypes
        {
            OwnProgram,
            Favourites,
            Sequential,
            Shared,
            Diagnostics,
            Default,
        }

        /// <summary>
        /// Settings.Languages IDs, stored as Par.Language_ID.
        /// </summary>
        public enum Languages
        {
            NL, FR, EN, DE, IT, ES, EL, PT, CS, PL, RU, TR, HU
        }

        /// <summary>
        /// String numbers named in code.
        /// </summary>
        public static class Str_Idx
        {
            public const int Save_as_Default = 21009;
        }

        #endregion "Read/Write Programs"

        public static void Read_ProgramParameters_File()
        {
            XMLProgramParameters = new ProgramParameters();
            XMLProgramParameters.ReadXml(Globals.DatafilesDir + "ProgramParameters.xml");
        }

        public static void Read_SpecialParameters_File()
        {
            XMLSpecialParameters = new SpecialParameters();
            XMLSpecialParameters.ReadXml(Globals.DatafilesDir + "SpecialParameters.xml");
        }

        public static void Read_ParameterPositions_File()
        {
            XMLParameterPositions = new ParameterPositions();
            XMLParameterPositions.ReadXml(Globals.DatafilesDir + "ParameterPositions.xml");
        }

        public static void Read_NMESCoordinates_File()
        {
            XMLNMESCoordinates = new NMESCoordinates();
            XMLNMESCoordinates.ReadXml(Globals.DatafilesDir + "NMESCoordinates.xml");
        }

        public static void Read_SpecialParameterPositions_File()
        {
            XMLSpecialParameterPositions = new SpecialParameterPositions();
            XMLSpecialParameterPositions.ReadXml(Globals.DatafilesDir + "SpecialParameterPositions.xml");
        }

        public static void Read_ElektrodePlacements_File()
        {
            XMLElektrodePlacements = new ElektrodePlacements();
            XMLElektrodePlacements.ReadXml(Globals.DatafilesDir + "ElektrodePlacements.xml");
        }

        public static void Read_String_File(string FileName)
        {
            if ((XMLStrings == null))
            {
                XMLStrings = new Strings();
            }
            else
            {
                XMLStrings.Clear();
                XMLStrings.AcceptChanges();
            }
            XMLStrings.EnforceConstraints = false;
            XMLStrings.ReadXml(Globals.DatafilesDir + "Strings_" + FileName + ".xml");
        }

        public static void Read_Help_String_File(string FileName)
        {
            if ((XMLHelpStrings == null))
            {
                XMLHelpStrings = new Help_Strings();
            }
            else
            {
                XMLHelpStrings.Clear();
                XMLHelpStrings.AcceptChanges();
            }
            XMLHelpStrings.EnforceConstraints = false;
            XMLHelpStrings.ReadXml(Globals.DatafilesDir + "Help_Strings_" + FileName + ".xml");
        }

        public static void Read_Therapies_File()
        {
            XMLTherapies = new Therapies();
            XMLTherapies.ReadXml(Globals.DatafilesDir + "Therapies.xml");
            XMLTherapies.CurrentForm.Columns.Add("Is2Ch", typeof(System.Boolean));
            foreach (Therapies.CurrentFormRow tr in XMLTherapies.CurrentForm.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
            Sort_Therapies_IO_List();
        }

        public static void Read_Indications_File()
        {
            XMLIndications = new Indications();
            XMLIndications.EnforceConstraints = false;
            XMLIndications.ReadXml(Globals.DatafilesDir + "Indications.xml");
            Sort_Indications();
            XMLIndications.SubIndication.Columns.Add("Is2Ch", typeof(System.Boolean));
            foreach (Indications.SubIndicationRow tr in XMLIndications.SubIndication.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
        }

        public static void Read_BodyAreas_Indications_File()
        {
            XMLBodyAreaIndications = new BodyAreaIndications();
            XMLBodyAreaIndications.EnforceConstraints = false;
            XMLBodyAreaIndications.ReadXml(Globals.DatafilesDir + "BodyAreaIndications.xml");
            Sort_BodyArea_Indications();
            XMLBodyAreaIndications.SubIndication.Columns.Add("Is2Ch", typeof(System.Boolean));
            foreach (BodyAreaIndications.SubIndicationRow tr in XMLBodyAreaIndications.SubIndication.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
        }

        public static void Read_Objectives_File()
        {
            XMLObjectives = new Objectives();
            XMLObjectives.EnforceConstraints = false;
            XMLObjectives.ReadXml(Globals.DatafilesDir + "Objectives.xml");
            XMLObjectives.SubObjective1.Columns.Add("Is2Ch", typeof(System.Boolean));
            XMLObjectives.SubObjective2.Columns.Add("Is2Ch", typeof(System.Boolean));
            XMLObjectives.SubObjective3.Columns.Add("Is2Ch", typeof(System.Boolean));
            XMLObjectives.SubObjective4.Columns.Add("Is2Ch", typeof(System.Boolean));
            foreach (Objectives.SubObjective1Row tr in XMLObjectives.SubObjective1.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
            foreach (Objectives.SubObjective2Row tr in XMLObjectives.SubObjective2.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
            foreach (Objectives.SubObjective3Row tr in XMLObjectives.SubObjective3.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
            foreach (Objectives.SubObjective4Row tr in XMLObjectives.SubObjective4.Rows)
                tr["Is2Ch"] = Get2ChMode(tr.ProgNr);
        }

        public static void Read_Diagnostics_File()
        {
            XMLDiagnostics = new Diagnostics();
            XMLDiagnostics.EnforceConstraints = false;
            XMLDiagnostics.ReadXml(Globals.DatafilesDir + "Diagnostics.xml");
        }

        public static void Read_Cellular_File()
        {
            XMLCellular = new Cellular();
            XMLCellular.ReadXml(Globals.DatafilesDir + "Cellular.xml");
        }

        public static void Read_Anatomical_File()
        {
            XMLAnatomicalLib = new AnatomicalLib();
            XMLAnatomicalLib.ReadXml(Globals.DatafilesDir + "Anatomical.xml");
        }

        public static void Read_ContraIndications_File()
        {
            XMLContraIndications = new ContraIndications();
            XMLContraIndications.ReadXml(Globals.DatafilesDir + "ContraIndications.xml");
        }

        public static string Get_String(int StringNr)
        {
            try
            {
                string s = XMLStrings.String.FindByID(StringNr).Text;
                s = s.Replace(@"\n", System.Environment.NewLine);
                return s;
            }
            catch
            {
                return "";
            }
        }

        public static string Get_Ther_String(int Ther_ID)
        {
            try
            {
                return Get_String(XMLParameterPositions.Ther.FindByID(Ther_ID).StringNr);
            }
            catch
            {
                return "";
            }
        }

        public static bool Get2ChMode(int ProgNr)
        {
            if (ProgNr != -1)
            {
                Program P;
                if (ProgNr < 1000)
                    P = new Program(XMLPrograms.Program.FindByID(ProgNr));
                else if (ProgNr > 1700 && ProgNr <= 1750)
                    P = new Program(XMLSharedPrograms.Program.FindByID(ProgNr));
                else if (ProgNr >= 1800 && ProgNr < 2000)
                    P = new Program(XMLDiagnosticsPrograms.Program.FindByID(ProgNr));
                else
                    P = new Program(XMLCustomPrograms.Program.FindByID(ProgNr));

                int Ther = P.GetSequenceRows()[0].Ther;
                if (Ther == 30)
                    return true;

                if (Convert.ToBoolean(P.GetSequenceRows()[0].Column_4p))
                    return true;

                if (IsNMES(Ther))
                {
                    for (int k = 0, loopTo = XMLParameterPositions.Ther.FindByID(Ther).GetPositionsRows().Length - 1; k <= loopTo; k++)
                    {
                        if (XMLParameterPositions.Ther.FindByID(Ther).GetPositionsRows()[k].ParNr == 72)
                        {
                            if ((int)P.GetSequenceRows()[0][k + 4] == 1)
                                return true;
                            else
                                return false;
                        }
                    }
                }
            }
            return false;
        }

        public static bool IsNMES(int TherNr)
        {
            return TherNr >= 11 && !(TherNr > 17);
        }

        public static bool IsDiagnostic(int TherNr)
        {
            return TherNr >= 27 && !(TherNr > 31);
        }

        public static bool IsIO(int TherNr)
        {
            return TherNr == 2 || TherNr == 33;
        }
        public static bool IsPH(int ProgNr)
        {
            return ProgNr == 66;
        }

        public static bool IsDiadynamic(int TherNr)
        {
            return TherNr == 18 || TherNr == 20 || TherNr == 21 || TherNr == 22;
        }

        public static void Sort_Indications()
        {
            try
            {
                XMLIndications.Indication.Columns.Add("TempIndicationName");
            }
            catch
            {
            }
            for (int i = 0, loopTo = XMLIndications.Indication.Count - 1; i <= loopTo; i++)
                XMLIndications.Indication[i]["TempIndicationName"] = Get_String(XMLIndications.Indication[i].StrNr);

            DataView view = new DataView();
            view.Table = XMLIndications.Indication;
            view.Sort = XMLIndications.Indication.Columns["TempIndicationName"].ColumnName;
            System.Data.DataTable dt = view.ToTable(XMLIndications.Indication.TableName).Copy();
            XMLIndications.Indication.Clear();
            foreach (DataRow dr in dt.Rows)
                XMLIndications.Indication.Rows.Add(dr.ItemArray);
            XMLIndications.AcceptChanges();
            view.Dispose();
            dt.Dispose();
        }

        public static void Sort_BodyArea_Indications()
        {
            try
            {
                XMLBodyAreaIndications.Indication.Columns.Add("TempIndicationName");
            }
            catch
            {
            }
            for (int i = 0, loopTo = XMLBodyAreaIndications.Indication.Count - 1; i <= loopTo; i++)
                XMLBodyAreaIndications.Indication[i]["TempIndicationName"] = Get_String(XMLBodyAreaIndications.Indication[i].StrNr);

            DataView view = new DataView();
            view.Table = XMLBodyAreaIndications.Indication;
            view.Sort = XMLBodyAreaIndications.Indication.Columns["TempIndicationName"].ColumnName;
            System.Data.DataTable dt = view.ToTable(XMLBodyAreaIndications.Indication.TableName).Copy();
            XMLBodyAreaIndications.Indication.Clear();
            foreach (DataRow dr in dt.Rows)
                XMLBodyAreaIndications.Indication.Rows.Add(dr.ItemArray);
            XMLBodyAreaIndications.AcceptChanges();
            view.Dispose();
            dt.Dispose();
        }
        public static void Sort_Therapies_IO_List()
        {
            Therapies.SubTherapyDataTable tmp = new Therapies.SubTherapyDataTable();
            foreach (Therapies.SubTherapyRow tr in XMLTherapies.SubTherapy)
            {
                if (tr.TherapyID == 3)
                {
                    tmp.AddSubTherapyRow(tr.ID, XMLTherapies.Therapy.FindByID(3), tr.StrNr, tr.ProgNr);
                }
            }

            try
            {
                tmp.Columns.Add("TempSubTherapyName");
            }
            catch
            {
            }
            for (int i = 0, loopTo = tmp.Count - 1; i <= loopTo; i++)
                tmp[i]["TempSubTherapyName"] = Get_String(tmp[i].StrNr);

            DataView view = new DataView();
            view.Table = tmp;
            view.Sort = tmp.Columns["TempSubTherapyName"].ColumnName;
            System.Data.DataTable dt = view.ToTable(tmp.TableName).Copy();
            tmp.Clear();
            foreach (DataRow dr in dt.Rows)
                tmp.Rows.Add(dr.ItemArray);

            tmp.AcceptChanges();

            for (int i = XMLTherapies.Therapy.FindByID(3).GetSubTherapyRows().Length - 1; i >= 0; i += -1)
                XMLTherapies.Therapy.FindByID(3).GetSubTherapyRows()[i].Delete();

            XMLTherapies.AcceptChanges();

            foreach (Therapies.SubTherapyRow tr in tmp)
                XMLTherapies.SubTherapy.AddSubTherapyRow(tr.ID, XMLTherapies.Therapy.FindByID(3), tr.StrNr, tr.ProgNr);

            XMLTherapies.AcceptChanges();

            view.Dispose();
            dt.Dispose();
            tmp.Dispose();
        }
    }
}
