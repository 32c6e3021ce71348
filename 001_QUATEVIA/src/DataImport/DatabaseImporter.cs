/*
 * Loads a reference XML file of records into database tables over OLE DB, then expands those
 * records into further tables along one of two paths. ProcessRecords reads each loaded row and
 * dispatches on its NAI_ACT code. For most codes it writes fixed-width text extracts plus a
 * matching Schema.ini into the work directory, imports them through AccesBD and runs SQL over the
 * results. ImportDataPackage instead unzips packages and checks each against an expected hash
 * built from MD5 digests. It then copies byte ranges of the extracted files into one
 * comma-separated file and imports that file as Z_refManche. Both paths begin with
 * ImportReferenceFile and return its nonzero codes unchanged.
 */
using QUATEVIA.API.PP.Commun.Utils;
using QUATEVIA.API.PP.UTILS.BD;
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Data.OleDb;
using System.Xml.XPath;
using System.Configuration;
using Quatevia.LEDDA.Common;
using System.Data;

namespace DataImport
{
    /// <summary>
    /// Each method opens its own connections from the connection string it is given. What one step
    /// leaves for the next is passed through files in the work directory and through database
    /// tables, not through fields.
    /// </summary>
    class DatabaseImporter
    {
        private int progress;

        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        /// <summary>
        /// Returns 0 on success, 1 when clearing Z_refFinGallica fails, 2 when copying the source
        /// file fails and 3 when loading the XML into the table fails. workDirectory and
        /// schemaDirectory are joined to file names by plain concatenation, so both must end with a
        /// path separator. ReadRecordData later reads the same Z_Galli.xml copy, so that file must
        /// stay in the work directory after this method returns.
        /// </summary>
        private int ImportReferenceFile(string workDirectory, string schemaDirectory, string connectionString, string sourceFile)
        {
            StreamWriter copyWriter = null;
            StreamReader sourceReader = null;
            AccesBD database = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
            // The result of this delete is not checked; only the Z_refFinGallica delete below
            // decides whether the method stops with 1.
            database.doREQ_ACT($"delete from Z_refManche");
            if(!database.doREQ_ACT($"delete from Z_refFinGallica"))
            {
                return 1;
            }
            DataSet targetSet = new DataSet();
            DataSet xmlSet = new DataSet();
            OleDbConnection connection = null;
            OleDbCommand insertCommand = null;
            try
            {
                if (File.Exists(workDirectory + $"Z_Galli.xml"))
                {
                    File.Delete(workDirectory + $"Z_Galli.xml");
                }
                // Encoding.Default is used for both reading and writing, so characters survive the
                // copy only if that encoding can represent them. Each line is rewritten with the
                // writer's own newline.
                copyWriter = new StreamWriter(workDirectory + $"Z_Galli.xml", false, System.Text.Encoding.Default);
                sourceReader = new StreamReader(sourceFile, System.Text.Encoding.Default);
                String line = string.Empty;
                while ((line = sourceReader.ReadLine()) != null)
                {
                    copyWriter.WriteLine(line);
                }
                sourceReader.Close();
                sourceReader.Dispose();
                copyWriter.Close();
                copyWriter.Dispose();
            }
            catch
            {
                // A failure while opening or copying closes whichever streams exist and reports 2.
                // The finally block of the second try does not run on this path.
                if (sourceReader != null)
                {
                    sourceReader.Close();
                }
                if (copyWriter != null)
                {
                    copyWriter.Close();
                }
                return 2;
            }
            try
            {
                // This connection serves only the insert command. The adapter below is given the
                // connection string rather than this object, so it opens its own connection for
                // the Select.
                connection = new OleDbConnection(connectionString);
                connection.Open();
                OleDbDataAdapter adapter = new OleDbDataAdapter($"Select * from Z_refFinGallica", connectionString);
                // The twelve ? placeholders are positional: OLE DB binds parameters in the order
                // they are added below, not by name, so the Add calls must follow the column list
                // exactly. Each Add names its source column, so Update copies that DataRow column
                // into the parameter.
                insertCommand = new OleDbCommand($"Insert into Z_refFinGallica (NUMDOSSIER,GA_CLE_GALL_ACT,GA_CLE_GALL_ANT,GA_MODE_ENTREE,GA_DATE_ENTREE,AN_SORTIE,MO_SORTIE,GA_MODE_SORTIE,NAI_ACT,GA_DEST_HOSPIT,GA_CODE_DIAGNO,GA_CODE_ACTES) values (?,?,?,?,?,?,?,?,?,?,?,?)", connection);
                // The XSD is read before the XML so that column types come from the schema rather
                // than being inferred as strings from the data.
                xmlSet.ReadXmlSchema(schemaDirectory + $"Z_GALLI.xsd");
                xmlSet.ReadXml(workDirectory + $"Z_Galli.xml");
                // After the delete at the top, the fill normally returns no rows. It gives
                // targetSet a Z_refFinGallica table with the database's columns for the merge to
                // land in.
                adapter.Fill(targetSet, $"Z_refFinGallica");
                insertCommand.Parameters.Add($"NUMDOSSIER", OleDbType.VarChar, 50, $"NUMDOSSIER");
                insertCommand.Parameters.Add($"GA_CLE_GALL_ACT", OleDbType.VarChar, 32, $"GA_CLE_GALL_ACT");
                insertCommand.Parameters.Add($"GA_CLE_GALL_ANT", OleDbType.VarChar, 32, $"GA_CLE_GALL_ANT");
                insertCommand.Parameters.Add($"GA_MODE_ENTREE", OleDbType.Double, 0, $"GA_MODE_ENTREE");
                insertCommand.Parameters.Add($"GA_DATE_ENTREE", OleDbType.VarChar, 9, $"GA_DATE_ENTREE");
                insertCommand.Parameters.Add($"AN_SORTIE", OleDbType.SmallInt, 0, $"AN_SORTIE");
                insertCommand.Parameters.Add($"MO_SORTIE", OleDbType.SmallInt, 0, $"MO_SORTIE");
                insertCommand.Parameters.Add($"GA_MODE_SORTIE", OleDbType.Double, 0, $"GA_MODE_SORTIE");
                insertCommand.Parameters.Add($"NAI_ACT", OleDbType.SmallInt, 0, $"NAI_ACT");
                insertCommand.Parameters.Add($"GA_DEST_HOSPIT", OleDbType.Double, 0, $"GA_DEST_HOSPIT");
                insertCommand.Parameters.Add($"GA_CODE_DIAGNO", OleDbType.VarChar, 255, $"GA_CODE_DIAGNO");
                insertCommand.Parameters.Add($"GA_CODE_ACTES", OleDbType.LongVarChar, 536870910, $"GA_CODE_ACTES");
                adapter.InsertCommand = insertCommand;
                // Merge pairs tables by name, so only rows from an XML table named Z_refFinGallica
                // reach the Update. Update then runs insertCommand for each row that is in the
                // Added state.
                targetSet.Merge(xmlSet);
                adapter.Update(targetSet, $"Z_refFinGallica");
                targetSet.AcceptChanges();
                xmlSet.Dispose();
                targetSet.Dispose();
                insertCommand.Dispose();
                adapter.Dispose();
                connection.Close();
                // The SELECT appends the literal 'FI' after all Z_refFinGallica columns, so
                // Z_refManche must have the same columns in the same order plus one more at the
                // end. The result of this statement is not checked, so a failure here still
                // returns 0.
                database.doREQ_ACT($"INSERT INTO Z_refManche SELECT z_refFinGallica.*,'FI' FROM z_refFinGallica");
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception from schema loading through the final insert ends here with code
                // 3.
                new LeddaException(ex.Message, ex, $"Erreur lors de l' import du fichier Galli.xml");
                return 3;
            }
            finally
            {
                // Runs on every exit from the second try, including the return 0 and return 3
                // paths. The streams were already closed by the first try and are closed again
                // here.
                if (xmlSet != null)
                {
                    xmlSet.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
                if (sourceReader != null)
                {
                    sourceReader.Close();
                    sourceReader.Dispose();
                }
                if (copyWriter != null)
                {
                    copyWriter.Close();
                    copyWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Works through each Z_refFinGallica row in NUMDOSSIER order. For each one it sets
        /// NUMERO_SEJOUR, ID_DOSSIER and REFID_ACTIVITE on the z_refManche rows whose NUMDOSSIER
        /// matches. Each source row costs one UPDATE through AccesBD while the reader stays open on
        /// its own connection. Quotes in text values are doubled so they stay inside the SQL string
        /// literals.
        /// </summary>
        private void UpdateStayNumbers(string connectionString, string stayNumber)
        {
            OleDbConnection connection = null;
            OleDbCommand command = null;
            OleDbDataReader reader = null;
            try
            {
                connection = new OleDbConnection(connectionString);
                connection.Open();
                command = new OleDbCommand();
                command.Connection = connection;
                command.CommandText = $"select numdossier,ga_cle_gall_act from Z_refFinGallica order by numdossier";
                reader = command.ExecuteReader();
                var database = new AccesBD(connectionString);
                while (reader.Read())
                {
                    // REFID_ACTIVITE is written without quotes or escaping, so NUMDOSSIER must be
                    // numeric text. For NUMDOSSIER 42 and GA_CLE_GALL_ACT AB'C, the statement sets
                    // ID_DOSSIER = 'AB''C' and REFID_ACTIVITE = 42 where NUMDOSSIER = '42'.
                    database.doREQ_ACT($"update z_refManche set NUMERO_SEJOUR = '" + stayNumber.Replace("'", "''") + $"',ID_DOSSIER = '" + reader[$"GA_CLE_GALL_ACT"].ToString().Replace("'", "''") + $"',REFID_ACTIVITE = " + reader[$"NUMDOSSIER"].ToString() + $" where NUMDOSSIER = '" + reader[$"NUMDOSSIER"].ToString().Replace("'", "''") + $"'");
                }

                reader.Close();
                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
            catch (Exception ex)
            {
                // Callers see a plain Exception carrying the caught message, with the caught
                // exception's own InnerException as its inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the value of the first dbfield with attribute no = 23 beneath the splimitazomi2
        /// element whose no_limitazomi attribute equals recordId. Returns an empty string when the
        /// file is missing. The whole XML file is parsed again on every call, so each record
        /// processed costs one full read of Z_Galli.xml.
        /// </summary>
        private String ReadRecordData(int recordId, String xmlFile)
        {
            String result = String.Empty;
            if (File.Exists(xmlFile))
            {
                XPathDocument document = new XPathDocument(xmlFile);
                XPathNavigator navigator = document.CreateNavigator();
                // recordId is formatted as an integer into the predicate, so the comparison is
                // numeric. For recordId 42 the query becomes
                // descendant::splimitazomi2[@no_limitazomi=42]/descendant::dbfield[@no = 23].
                string query = String.Format("descendant::splimitazomi2[@no_limitazomi={0}]/descendant::dbfield[@no = 23]", recordId);
                return navigator.SelectSingleNode(query).Value;
            }
            return result;
        }

        /// <summary>
        /// Writes the record's field text to extlimitazomi2.asc in 33-character lines for the
        /// fixed-width import in ImportStandardRecord. The file is recreated on every call. An
        /// empty field still leaves an empty file behind, which the import then reads.
        /// </summary>
        private void WriteRecordExtract(int recordId, string workDirectory)
        {
            // Must equal the Col1 width written by WriteRecordSchema, or the import would split
            // lines at the wrong place.
            int lineWidth = 33;
            StreamWriter writer = null;
            try
            {
                if (File.Exists(workDirectory + $"extlimitazomi2.asc"))
                {
                    File.Delete(workDirectory + $"extlimitazomi2.asc");
                }
                writer = new StreamWriter(workDirectory + $"extlimitazomi2.asc", false, System.Text.Encoding.Default);
                String data = ReadRecordData(recordId, workDirectory + $"Z_Galli.xml");
                if (!String.IsNullOrEmpty(data))
                {
                    // The last line keeps the trailing part shorter than lineWidth.
                    for (int index = 0; index * lineWidth < data.Length; index++)
                    {
                        // For a 70-character field the loop runs for index 0, 1 and 2 and writes
                        // lines of 33, 33 and 4 characters. Math.Min keeps the last Substring
                        // inside the string.
                        writer.WriteLine(data.Substring(index * lineWidth, Math.Min(lineWidth, data.Length - index * lineWidth)));
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the Schema.ini that the text driver reads to parse extLimitazomi2.asc: no header
        /// row, a 33-character first column and a second text column for the rest. The text driver
        /// looks for Schema.ini in the same folder as the data file, so it goes into workDirectory
        /// beside the extract. Only one section is written, replacing whatever Schema.ini was there
        /// before.
        /// </summary>
        private void WriteRecordSchema(String workDirectory)
        {
            String schemaFile = workDirectory + $"Schema.ini";
            StreamWriter writer = null;
            try
            {
                if (File.Exists(schemaFile))
                {
                    File.Delete(schemaFile);
                }
                writer = new StreamWriter(schemaFile, false, System.Text.Encoding.Default);
                writer.WriteLine($"[extLimitazomi2.asc]");
                writer.WriteLine($"Format=FixedLength");
                writer.WriteLine($"ColNameHeader=False");
                writer.WriteLine($"Col1=F1 Text Width 33");
                writer.WriteLine($"CharacterSet=ANSI");
                writer.WriteLine($"Col2=F2 Text");
            }
            catch
            {
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Handles one record of the standard kind. It writes the record's extract and schema,
        /// imports the extract into extLimitazomi2Import through AccesBD and marks the matching
        /// z_refmanche rows. It returns false instead of throwing on any failure. The finally block
        /// removes both temp files on every path, so the next record starts without them.
        /// </summary>
        private bool ImportStandardRecord(int recordId, String connectionString, String workDirectory)
        {
            try
            {
                WriteRecordExtract(recordId, workDirectory);
                WriteRecordSchema(workDirectory);
                AccesBD database = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
                database.ImporterFichier(workDirectory + $"extlimitazomi2.asc", $"extLimitazomi2Import", 1);
                // If the import left no table behind, an empty two-column table is created so that
                // SQL reading extLimitazomi2Import still finds it.
                if (!database.TableExists($"extLimitazomi2Import"))
                {
                    database.doREQ_ACT($"Create Table extLimitazomi2Import (F1 MEMO,[F2] MEMO)");
                }
                // Val turns the text NUMDOSSIER into a number. For recordId 42, rows holding '42'
                // or '042' both match and get original = 42.
                database.doREQ_ACT(String.Format("update z_refmanche set original = {0} where Val(NUMDOSSIER) = {0}", recordId));
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (File.Exists(workDirectory + $"extlimitazomi2.asc"))
                {
                    File.Delete(workDirectory + $"extlimitazomi2.asc");
                }
                if (File.Exists(workDirectory + $"Schema.ini"))
                {
                    File.Delete(workDirectory + $"Schema.ini");
                }
            }
        }

        /// <summary>
        /// Schema.ini for the zone extract. F1 and F2 take the two 33-character halves that
        /// WriteZoneExtract puts on each line, and F3 is declared 21 characters wide after them.
        /// </summary>
        private void WriteZoneSchema(String workDirectory)
        {
            String schemaFile = workDirectory + $"Schema.ini";
            StreamWriter writer = null;
            try
            {
                if (File.Exists(schemaFile))
                {
                    File.Delete(schemaFile);
                }
                writer = new StreamWriter(schemaFile, false, System.Text.Encoding.Default);
                writer.WriteLine($"[extLimitazomi2Zone0.asc]");
                writer.WriteLine($"Format=FixedLength");
                writer.WriteLine($"ColNameHeader=False");
                writer.WriteLine($"Col1=F1 Text Width 33");
                writer.WriteLine($"CharacterSet=ANSI");
                writer.WriteLine($"Col2=F2 Text Width 33");
                writer.WriteLine($"Col3=F3 Text Width 21");
            }
            catch
            {
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes the same field text as WriteRecordExtract, but with two 33-character chunks per
        /// line, so each line is 66 characters. Only whole pairs are written: for a 140-character
        /// field the loop runs 140 / 66 = 2 times and writes characters 0 to 131, and the last 8
        /// characters are not written.
        /// </summary>
        private void WriteZoneExtract(int recordId, String workDirectory)
        {
            int lineWidth = 33;
            StreamWriter writer = null;
            try
            {
                if (File.Exists(workDirectory + $"extLimitazomi2Zone0.asc"))
                {
                    File.Delete(workDirectory + $"extLimitazomi2Zone0.asc");
                }
                writer = new StreamWriter(workDirectory + $"extLimitazomi2Zone0.asc", false, System.Text.Encoding.Default);
                String data = ReadRecordData(recordId, workDirectory + $"Z_Galli.xml");
                if (!String.IsNullOrEmpty(data))
                {
                    for (int index = 0; index < data.Length / (2 * lineWidth); index++)
                    {
                        // Line index holds characters index*66 to index*66+65, split at 33 into
                        // the two format arguments.
                        writer.WriteLine("{0}{1}", data.Substring(index * (2 * lineWidth), lineWidth), data.Substring(index * (2 * lineWidth) + lineWidth, lineWidth));
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Handles one record of the zone kind. It opens a script file in the limitazomi2 subfolder
        /// and imports the record's zone extract. It then rebuilds z_refRldBuls_MANCHE from
        /// z_tmptemporaire, fills it from the joined imports and appends one line per Z_Limitaoef
        /// dossier to the script. Returns false on any exception. The finally block closes
        /// everything and deletes the extract and Schema.ini but keeps the script file.
        /// </summary>
        private bool ImportZoneRecord(int recordId, String connectionString, String workDirectory)
        {
            OleDbConnection connection = null;
            OleDbCommand command = null;
            StreamWriter scriptWriter = null;
            OleDbDataReader reader = null;
            AccesBD database = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
            try
            {
                if (!Directory.Exists(workDirectory + $"limitazomi2\\"))
                {
                    Directory.CreateDirectory(workDirectory + $"limitazomi2\\");
                }
                // The script name comes from the ScriptLAME app setting. The file is deleted and
                // recreated on each call, so it only ever holds the lines of the last zone record
                // processed.
                if (File.Exists(workDirectory + $"limitazomi2\\" + ConfigurationManager.AppSettings[$"ScriptLAME"]))
                {
                    File.Delete(workDirectory + $"limitazomi2\\" + ConfigurationManager.AppSettings[$"ScriptLAME"]);
                }
                scriptWriter = new StreamWriter(workDirectory + $"limitazomi2\\" + ConfigurationManager.AppSettings[$"ScriptLAME"], false, System.Text.Encoding.Default);
                // This header line is written before anything else. The writer is flushed when it
                // is closed in the finally block, so a failure midway still leaves the lines
                // written so far.
                scriptWriter.WriteLine($"SELECT * INTO [Text;HDR=No;FMT=Delimited;DATABASE=limitazomi2\\].[extLimitazomi2.asc] FROM [extLimitazomi2.asc].*");
                WriteZoneExtract(recordId, workDirectory);
                WriteZoneSchema(workDirectory);
                database.ImporterFichier(workDirectory + $"extLimitazomi2Zone0.asc", $"extLimitazomi2Zone0Import", 1);
                if (!database.TableExists($"extLimitazomi2Zone0Import"))
                {
                    // Created empty with four MEMO columns when the import left no table, so the
                    // INSERT below can still run against it.
                    database.doREQ_ACT($"Create Table extLimitazomi2Zone0Import (F1 MEMO,[F2] MEMO,[F3] MEMO,[F4] MEMO)");
                }
                // z_refRldBuls_MANCHE is dropped and rebuilt by SELECT INTO on each call.
                // Afterwards it holds only z_tmptemporaire rows whose z_type is zo_buls, null or
                // blank, plus the rows inserted below for this record.
                if (database.TableExists($"z_refRldBuls_MANCHE"))
                {
                    database.doREQ_ACT($"Drop Table z_refRldBuls_MANCHE");
                }
                database.doREQ_ACT($"select * into z_refRldBuls_MANCHE from z_tmptemporaire where (z_type = 'zo_buls' or z_type is null or trim(z_type) = '')");
                // For the GZ rows just copied, the listed columns are cleared to null and
                // z_paservice is set to an empty string.
                database.doREQ_ACT(@"Update z_refRldBuls_MANCHE set z_RSSRUM = null,z_codeBU = null, z_nbacteacc = null, z_typeacte = null,z_asaz = null,z_remarquez = null,z_activitez = null,z_pecmedz = null,z_saroi = null, z_paservice = ''
where typefichierrss = 'GZ'
");
                // Mid positions are 1-based, so MID(f2,20,7) takes characters 20 to 26 of column
                // F2. recordId is the only value formatted in; it goes into zozonmaj, while
                // original receives the extract file name and typefichierrss gets 'FI'. Rows of
                // extLimitazomi2import are joined to the zone import on characters 12 to 15 of F1.
                // z_refsuppleNir is left-joined on numdossier, so activ_expert is null when no row
                // matches.
                database.doREQ_ACT(String.Format(@"INSERT INTO z_refRldBuls_MANCHE (original,zozonmaj,typefichierrss,FICHIERSOURCE ,NUMDOSSIER ,ZO_DM4,ZO_DA_LAST,zo_profil_res,ZOFID,ZOFINTP_ID,ZO_LIBELL_ACTE,ZO_SEJOUR,COUV_SOC,
zo_date_seance,hin_cleno,ZO_DA,DATE_ENTREE,MODE_ENTREE,LIT,ANNEE_SORTIE,MOIS_SORTIE,MODE_SORTIE,DESTINATION,GENRE,NAISSANCE,
NOM,PRENOM,CP,COMMUNE,ZONAISSANCE,NOMNIR,PRENOMNIR,QUALIFNIR,CLE_NIR,NAI_SEJ,DA,PRIVE,FINESS,ats,DPORCOLB,DPORCO3,DPORCO4,DPORCO5,DPORCO6,DPORCO7,DPORCO8,DPORCO9,DPORC10,DPORC11,DPORC12,DPORC13,DPORC14,DPORC15,DPORC16,DPORC17,DPORC18,DPORC19,DPORC20,DPORC21,DPORC22,DPORC23,DPORC24,DPORC25,DPORC26,DPORC27,DPORC28,DPORC29,DPORC30,DPORC31,DPORC32,DPORC33,DPORC34,DPORC35,DPORC36,DPORC37,DPORC38,DPORC39,DPORC40,DPORC41,DPORC42,DPORC43,DPORC44,DPORC45,DPORC46,DPORC47,DPORC48,DPORC49,DPORC50,DPORC51,DPORC52,DPORC53,DPORC54,DPORC55,DPORC56,DPORC57,DPORC58,DPORC59,DPORC60,DPORC61,DPORC62,DPORC63,DPORC64,DPORC65,DPORC66,DPORC67,DPORC68,DPORC69,DPORC60,DPORC61,DPORC62,DPORC63,DPORC64,DPORC65,DPORC66,DPORC67,DPORC68,DPORC69,DPORC70,DPORC71,DPORC72,DPORC73,DPORC74,DPORC75,DPORC76,DPORC77,DPORC78,DPORC79,DPORC80,DPORC81,DPORC82,DPORC83,DPORC84,DPORC85,DPORC86,DPORC87,DPORC88,dpor89,dpor90,dpor91,dpor92,dpor93,dpor94,dpor95,dpor96,dpor97,dpor98,dpor99,dpor100,hin_name,hin_cleno,DSG,
FINOESS,numsejour,Z_CD1,Z_CD2,Z_CD3,Z_CD4,Z_CD5,Z_CD6,Z_CD7,Z_CD8,Z_CD9,Z_CD10,Z_CD11,Z_CD12,Z_CD13,Z_CD14,Z_CD15,Z_CD16,Z_CD17,Z_CD18,Z_CD19,Z_CD20,Z_CD21,Z_CD22,Z_CD23,Z_CD24,Z_CD25,Z_CD26,Z_CD27,Z_CD28,Z_CD29,Z_CD30,Z_CD31,Z_CD32,Z_CD33,Z_CD34,Z_CD35,Z_CD36,Z_CD37,Z_CD38,Z_CD39,Z_CD40,Z_CD41,Z_CD42,Z_CD43,Z_CD44,Z_CD45,Z_CD46,Z_CD47,Z_CD48,Z_CD49,Z_CD50,Z_CD51,Z_CD52,Z_CD53,Z_CD54,Z_CD55,Z_CD56,Z_CD57,Z_CD58,Z_CD59,Z_CD60,Z_CD61,Z_CD62,Z_CD63,Z_CD64,Z_CD65,Z_CD66,Z_CD67,Z_CD68,Z_CD69,Z_CD70,Z_CD71,Z_CD72,Z_CD73,Z_CD74,Z_CD75,Z_CD76,Z_CD77,Z_CD78,Z_CD79,Z_CD80,Z_CD81,Z_CD82,Z_CD83,Z_CD84,Z_CD85,Z_CD86,Z_CD87,Z_CD88,Z_CD89,Z_CD90,Z_CD91,Z_CD92,Z_CD93,Z_CD94,Z_CD95,Z_CD96,Z_CD97,Z_CD98,Z_CD99,Z_CD100,ENTREE_MOIS,ENTREE_JOUR,LIT_ENTREE,DP,DR,DGEN,budg_ann,size_dos,ATRIG,ATRAD,ACHM,ABRUT,activ_expert,type_fich_prda)
SELECT 'extLimitazomi2Zone0.asc',{0},'FI',TRIM(MID(f2,39,1)) & TRIM(MID(f2,8,11)),MID(f2,20,7) & TRIM(MID(f2,35,2)) & TRIM(MID(f1,42,1)) & TRIM(MID(f1,43,1)) & FORMAT(CINT(MID(f1,12,2)) - 1,'000') & TRIM(MID(f2,40,8)),MID(f1,44,8),MID(f2,1,19),'U',MID(f1,10,1) & TRIM(MID(f2,20,1)),
TRIM(MID(f2,21,5)) & mid(f1,33),YEAR(mid(f2,1,2) & '/' & mid(f2,3,2) & '/' & mid(f2,5,4) + 7305),MID(f1,26,7) & TRIM(MID(f2,34,5)),IIF(MID(f2,28,1)='9','',MID(f2,28,1)),IIF(MID(f2,29,1)='9','',MID(f2,29,1)),IIF(MID(f2,30,1)='9','',MID(f2,30,1)),MID(f2,44,8) & '' & MID(f2,52,8), TRIM(MID(f2,56,9)), TRIM(MID(f2,65,1)) & TRIM(MID(f2,69,8)) & MID(f2,02,5) & MID(f2,68,1)
& MID(f1,52,8) & MID(f1,60,6), TRIM(MID(f2,75,27)), TRIM(MID(f1,88,6)), TRIM(MID(f1,101,71)), TRIM(mid(f1,118,13)),TRIM(MID(f2,20,7)),TRIM(MID(f2,35,2)) & TRIM(MID(f1,42,2)),TRIM(mid(f1,52,8)),TRIM(MID(f1,44,8)),TRIM(MID(f1,60,6)),MID(f2,58,2) & '/' & MID(f2,56,2) & '/' & mid(f2,52,4),IIF(MID(f2,59,1) = '9', '', MID(f2,59,1)),'','',MID(f1,67,11),MID(f1,106,30),MID(f1,189,27),MID(f1,219,11),z_refsuppleNir.activ_expert,'FI'
FROM (extLimitazomi2import l INNER JOIN extLimitazomi2Zone0Import z ON MID(f1,12,4) = MID(z.f1,12,4)) LEFT JOIN z_refsuppleNir ON l.numdossier = z_refsuppleNir.id_dossier
WHERE f1 like '%LID%' and MID(f1,10,1) = '1' and f1 <> '' and NOT MID(l.f2,1,19) IS NULL and  MID(l.f1,42,1) <> '' and MID(l.f1,12,1) = '1' and MID(l.f2,40,2) <> '' and trim(MID(l.f2,21,5)) <> '' and trim(mid(l.f1,33,2)) <> '' GROUP BY l.f2,l.f1,z.f1,z.f2,z.f3,z.f4,z_refsuppleNir.activ_expert", recordId));

                connection = new OleDbConnection(connectionString);
                connection.Open();
                command = new OleDbCommand();
                command.Connection = connection;
                // Builds a key per dossier from the first grouped row. The key joins F2 characters
                // 20-26 and 35-36, then F1 characters 12-13 minus one as two digits, then F2
                // characters 40-47. If characters 12-13 are "05", that part becomes "04". The loop
                // reads the second column by position because it has no alias.
                command.CommandText = String.Format($"select numdossier,First(mid(f2,20,7) & mid(f2,35,2) & Format(CINT(mid(f1,12,2))-1,'00') & mid(f2,40,8)) from Z_Limitaoef group by numdossier");
                reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Each script line is the dossier number immediately followed by that key,
                    // with no separator.
                    scriptWriter.WriteLine("{0}{1}", reader[$"NUMDOSSIER"], reader[1]);
                }
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (scriptWriter != null)
                {
                    scriptWriter.Close();
                    scriptWriter.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (File.Exists(workDirectory + $"extLimitazomi2Zone0.asc"))
                {
                    File.Delete(workDirectory + $"extLimitazomi2Zone0.asc");
                }
                if (File.Exists(workDirectory + $"Schema.ini"))
                {
                    File.Delete(workDirectory + $"Schema.ini");
                }
            }
        }

        /// <summary>
        /// Public entry for the record path. It loads the reference file, then walks every
        /// Z_refFinGallica row and dispatches on NAI_ACT. It returns ImportReferenceFile's 1, 2 or
        /// 3 unchanged, 1 when Z_refLimitaoef cannot be cleared, 9 when a standard or zone record
        /// fails and 5 at the first unknown code. It returns 0 after the final updates. Nothing is
        /// rolled back, so an early return leaves the rows handled so far in place.
        /// </summary>
        public int ProcessRecords(string connectionString, string schemaDirectory, string workDirectory, string targetDirectory, string sourceFile)
        {
            var database = new AccesBD(connectionString);
            int result = ImportReferenceFile(workDirectory, schemaDirectory, connectionString, sourceFile);
            if (result != 0)
            {
                return result;
            }
            OleDbConnection connection = new OleDbConnection(connectionString);
            OleDbCommand command = new OleDbCommand();
            try
            {
                connection.Open();
                command.Connection = connection;
                command.CommandText = $"Select * from Z_refFinGallica";
                // The reader stays open on this connection for the whole loop, while the helpers
                // open their own connections and AccesBD instances against the same database.
                OleDbDataReader reader = command.ExecuteReader();
                try
                {
                    // This clears Z_refManche, including the rows ImportReferenceFile just copied
                    // into it, before any record is processed.
                    if (database.TableExists($"Z_refManche"))
                    {
                        database.doREQ_ACT($"delete from Z_refManche");
                    }
                    if (!database.doREQ_ACT($"delete from Z_refLimitaoef"))
                    {
                        return 1;
                    }
                    while (reader.Read())
                    {
                        // Codes 1, 2, 3, 7, 9, 80, 81 and 83 go to ImportStandardRecord, codes 6
                        // and 82 go to ImportZoneRecord, and code 4 goes to the inline insert.
                        // NUMDOSSIER is converted to int for the helpers, so it must be numeric
                        // text.
                        switch (Convert.ToInt32(reader[$"NAI_ACT"]))
                        {
                            case 1:
                            case 2:
                            case 3:
                            case 7:
                            case 9:
                            case 80:
                            case 81:
                            case 83:
                                if (!ImportStandardRecord(Convert.ToInt32(reader[$"NUMDOSSIER"]), connectionString, workDirectory))
                                {
                                    return 9;
                                }
                                break;
                            case 6:
                            case 82:
                                if (!ImportZoneRecord(Convert.ToInt32(reader[$"NUMDOSSIER"]), connectionString, workDirectory))
                                {
                                    return 9;
                                }
                                break;
                            case 4:
                                String recordNumber = reader[$"NUMDOSSIER"].ToString();
                                // recordNumber appears unquoted in the select list and quoted in
                                // the WHERE clause. A Z_Limiegalite row is copied only when the
                                // first 28 characters of its zq1concaten1 are not among the keys
                                // built from z_refhelionhn. Each key joins F2 characters 20-26 and
                                // 35-36, F1 characters 42 and 43, F1 characters 12-13 minus one as
                                // three digits, and F2 characters 40-47.
                                database.doREQ_ACT(@"INSERT INTO Z_Limitaoef(fichiersource,numdossier,ZQ1CONCATEN,ZQ1CONCATEN1,zq1nai,zq1droitsocial,zq1droit,zq1numacc,
zq1date,zq1du,zq1au,zq1poids,zq1typehosp,zq1diagp,zq1ag1,zq1ag2,zq1ag3,zq1typespe,zq1typefact,zq1isf,zq1argument,zqhin_cleno,dtsortie)
SELECT 'limitazomi2.xml'," + recordNumber + @",CONCATEN,CONCATEN1, zq1nai,zq1droitsocial,zq1droit,zq1numacc,
zq1date,zq1du,zq1au,zq1poids,zq1typehosp,zq1diagp,zq1ag1,zq1ag2,zq1ag3,zq1typespe,zq1typefact,zq1isf,zq1argument,zqhin_cleno,dtsortie
FROM Z_Limiegalite WHERE zq1concaten='" + recordNumber.Replace("'", "''") + @"' and Mid(zq1concaten1,1,28) NOT IN (SELECT Mid(f2,20,7) & Mid(f2,35,2) & Mid(f1,42,1) & Mid(f1,43,1) & FORMAT(CINT(MID(f1,12,2)) - 1,'000') & MID(f2,40,8) FROM z_refhelionhn)");
                            break;
                            default:
                                // The first unknown code stops the loop with 5; records earlier in
                                // the reader have already been imported.
                                return 5;
                        }
                    }
                    reader.Close();
                    database.doREQ_ACT("");
                    database.doREQ_ACT("");
                    // Splits Z_LM text laid out as yyyymmdd with Mid(Z_LM,1,4), Mid(Z_LM,5,2) and
                    // Mid(Z_LM,7,2), joins the parts as yyyy/mm/dd and passes the result to Format
                    // with FORMAT_DATE_SHORT.
                    database.doREQ_ACT($"update Z_refManche set Z_LM = format(mid(Z_LM,1,4) & '" + $"/" + @"' & mid(Z_LM,5,2) & '" + $"/" + @"' & mid(Z_LM,7,2),FORMAT_DATE_SHORT)");
                    database.doREQ_ACT("");
                    database.doREQ_ACT("");
                    UpdateStayNumbers(connectionString, "");
                    UpdateStayNumbers(connectionString, "");
                    return 0;
                }
                finally
                {
                    // Closing the reader here also releases it on the early returns inside the
                    // loop.
                    reader.Close();
                }
            }
            finally
            {
                // Disposes the command and connection on every path, including the early return
                // codes.
                command.Dispose();
                connection.Dispose();
            }
        }

        /// <summary>
        /// Unpacks packageFile into the LID subfolder of workDirectory, verifies it against
        /// expectedHash and returns the path of the first .rss file found there. A missing file and
        /// a hash mismatch both raise LeddaException with a message naming the file. The LID folder
        /// is cleared on each call, so a returned path stays valid only until the next call.
        /// </summary>
        private String ExtractPackageFile(String packageFile, String expectedHash, String workDirectory)
        {
            try
            { //Contrôle du fichier compressé
                if (!File.Exists(packageFile))
                {
                    throw new LeddaException(String.Format("Le fichier {0} n'existe pas.", packageFile));
                }
                if (ExtractAndVerify(packageFile, expectedHash, System.IO.Path.Combine(workDirectory, $"LID")))
                {
                    string extractedFile = System.IO.Directory.GetFiles(System.IO.Path.Combine(workDirectory, $"LID"), $"*.rss")[0];
                    if (System.IO.File.Exists(extractedFile))
                    {
                        return extractedFile;
                    }
                    else
                    {
                        throw new LeddaException(String.Format("Le fichier {0} n'existe pas.", extractedFile));
                    }

                }
                else
                {
                    throw new LeddaException(String.Format("Le fichier {0} est corrompu.", packageFile));
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes only the files directly inside directory; subfolders and their contents are
        /// left. Attributes are reset to Normal first because File.Delete fails on read-only files.
        /// </summary>
        protected void DeleteDirectoryFiles(String directory)
        {
            try
            {
                string[] files = Directory.GetFiles(directory);
                foreach (string file in files)
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Turns a string of 0 and 1 characters into base-32 text, five bits per character, using
        /// digits 0-9 and letters A-V as the 32 symbols. The input is padded on the left with zeros
        /// to a multiple of five. For example, "0011001000" splits into 00110 and 01000, values 6
        /// and 8, giving "68".
        /// </summary>
        private String EncodeBase32(string binary)
        {
            char[] alphabet = {
                                  '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                                  'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J',
                                  'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T',
                                  'U', 'V'
                                  };
            try
            {
                int length = binary.Length;
                string result = string.Empty;
                string padded = string.Empty;
                // A length of 8 becomes ((8 / 5) + 1) * 5 = 10, so two leading zeros are added;
                // lengths already divisible by five are left as they are.
                if ((length % 5) != 0)
                {
                    length = ((length / 5) + 1) * 5;
                }
                padded = binary.PadLeft(length, '0');

                for (int index = 0; index < (length / 5); index++)
                {
                    result += alphabet[BinaryToInt(padded.Substring(5 * index, 5))].ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Hashes the file's bytes with MD5 and encodes each of the 16 digest bytes separately.
        /// ToBinaryString pads a byte to 10 bits, which EncodeBase32 turns into exactly two
        /// characters, so the result is always 32 characters. A byte of 200 becomes 0011001000 and
        /// then "68".
        /// </summary>
        protected string ComputeFileMd5(string filePath)
        {
            FileStream stream = null;
            try
            {
                string result = string.Empty; //résultat du crypto
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(stream);
                stream.Close();
                for (int index = 0; index < hash.Length; index++)
                {
                    result += EncodeBase32(ToBinaryString(Convert.ToInt32(hash[index]), 10));
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Reads a 0/1 string most significant bit first, doubling the running value and adding
        /// each digit. "01000" gives 0, 1, 2, 4 and finally 8. Any character other than a digit
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private int BinaryToInt(string binary)
        {
            try
            {
                int value = 0;
                for (int index = 0; index < binary.Length; index++)
                {
                    value = Convert.ToInt32(binary.Substring(index, 1)) + 2 * value;
                }
                return value;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the binary digits of a non-negative value recursively, one digit per level from
        /// the least significant end. The leading digit is padded with zeros so the total is width
        /// characters when the value fits. For value 5 and width 4, the call becomes
        /// ToBinaryString(2, 3) + "1", then ToBinaryString(1, 2) + "0", and 1 is padded to "01",
        /// giving "0101".
        /// </summary>
        private string ToBinaryString(int value, int width)
        {
            try
            {
                if ((value / 2) == 0)
                {
                    return Convert.ToString((value % 2)).PadLeft(width, '0');
                }
                else
                {
                    return ToBinaryString(value / 2, width - 1) + Convert.ToString((value % 2));
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void Unzip(string zipFile, string outputFolder)
        {
            try
            {
                QuateviaZipNetLib zip = new QuateviaZipNetLib();
                zip.ZipFileName = zipFile;
                zip.OutputFolder = outputFolder;
                zip.Unzip();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Produces one hash for a list of files. The MD5 text of each file is written as a line to
        /// a temporary file in the given order, and that file is then hashed with ComputeFileMd5.
        /// The result therefore changes with file order as well as content. The UTF-8 writer also
        /// puts a byte order mark at the start of the temporary file, and that mark is part of what
        /// gets hashed.
        /// </summary>
        protected string ComputeListHash(string[] files)
        {
            System.CodeDom.Compiler.TempFileCollection tempFiles = null;
            System.IO.StreamWriter writer = null;

            try
            {
                tempFiles = new System.CodeDom.Compiler.TempFileCollection();
                // AddFile with keepFile false registers the file so that Delete on the collection
                // removes it.
                tempFiles.AddFile(tempFiles.BasePath + $"Crypt.tmp", false);
                writer = new System.IO.StreamWriter(tempFiles.BasePath + $"Crypt.tmp", false, System.Text.Encoding.UTF8);
                foreach (string file in files)
                {
                    writer.WriteLine(ComputeFileMd5(file));
                }
                // The writer must be closed before hashing so that the lines are flushed and the
                // file is no longer held open.
                writer.Close();
                string result = ComputeFileMd5(tempFiles.BasePath + $"Crypt.tmp");
                tempFiles.Delete();

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (tempFiles != null)
                {
                    tempFiles.Delete();
                }
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Clears outputDirectory, then unzips the package and its companion archive into it. It
        /// compares expectedHash with ComputeListHash over three candidate file lists in turn:
        /// files not matching "zop*", files not matching ".*\.zop", and finally every file. It
        /// returns true at the first match, and false when all three differ or the companion
        /// archive is missing.
        /// </summary>
        private bool ExtractAndVerify(string packageFile, string expectedHash, string outputDirectory)
        {
            try
            {
                if (!System.IO.Directory.Exists(outputDirectory))
                {
                    System.IO.Directory.CreateDirectory(outputDirectory);
                }
                DeleteDirectoryFiles(outputDirectory);
                Unzip(packageFile, outputDirectory);

                // The companion name keeps everything up to and including the last hyphen and
                // appends lid.zop, so dir\ABC-123.rss gives dir\ABC-lid.zop. packageFile must
                // contain a hyphen, since LastIndexOf returns -1 otherwise and Substring(0, -1)
                // throws.
                string companionFile = packageFile.Substring(0, packageFile.LastIndexOf($"-")) + $"-"+$"lid.zop";
                if (System.IO.File.Exists(companionFile))
                {
                    Unzip(companionFile, outputDirectory);
                }
                else
                {
                    return false;
                }
                string[] files = System.IO.Directory.GetFiles(outputDirectory);
                // Sorting fixes the order of the per-file hashes, which ComputeListHash depends
                // on. Array.Sort uses the default culture-sensitive string comparison here.
                Array.Sort(files);
                string fileList = string.Empty;
                foreach (string file in files)
                {
                    // The pattern is tested against the full path, ignoring case, not against the
                    // file name alone.
                    if (!Regex.IsMatch(file,
                        $@"zop*",
                        RegexOptions.IgnoreCase))
                    {
                        // '?' separates the entries because it cannot occur in a Windows path; the
                        // trailing one is trimmed before the split.
                        fileList += file + $"?";
                    }
                }
                if (fileList != String.Empty)
                {
                    fileList = fileList.Substring(0, fileList.Length - 1);
                }
                string[] selectedFiles = fileList.Split(($"?").ToCharArray());
                if (ComputeListHash(selectedFiles) == expectedHash)
                {
                    return true;
                }
                fileList = string.Empty;
                foreach (string file in files)
                {
                    if (!Regex.IsMatch(file,
                        @".*\.zop",
                        RegexOptions.IgnoreCase))
                    {
                        fileList += file + $"?";
                    }
                }
                if (fileList != String.Empty)
                {
                    fileList = fileList.Substring(0, fileList.Length - 1);
                }
                selectedFiles = fileList.Split(($"?").ToCharArray());
                if (ComputeListHash(selectedFiles) == expectedHash)
                {
                    return true;
                }
                // The last attempt hashes the full sorted list with no filtering.
                return ComputeListHash(files) == expectedHash;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Appends lines to outputFile for every source package listed in the table named
        /// z_refhelionhn_ plus tableSuffix. For each package it extracts the .rss file and, for
        /// each structure row, reads that row's byte range. Each line holds the suffix, Z_SEMA,
        /// characters 27 to 46 of the decoded record and the whole record. tableSuffix is formatted
        /// straight into the table name, so it must match an existing table.
        /// </summary>
        private void ExportStructures(String connectionString, String tableSuffix, String workDirectory,
            String sourceDirectory, String outputFile)
        {
            AccesBD database = new AccesBD(connectionString);
            OleDbConnection connection = null;
            OleDbCommand command = null;
            OleDbDataReader reader = null;
            try
            {
                using (connection = new OleDbConnection(connectionString))
                {
                    string directory = sourceDirectory;
                    // The source folder is switched with a case-sensitive Replace. For the
                    // DTBSORTIE01 suffix, Z_DTBSORTIE becomes z_rslpart. For any other suffix,
                    // z_rslpart becomes Z_DTBSORTIE unless the path already contains Z_DTBSORTIE.
                    if (tableSuffix == $"DTBSORTIE01")
                    {
                        directory = directory.Replace($"Z_DTBSORTIE", $"z_rslpart");
                    }
                    else
                    {
                        if (!directory.Contains($"Z_DTBSORTIE"))
                        {
                            directory = directory.Replace($"z_rslpart", $"Z_DTBSORTIE");
                        }
                    }
                    command = new OleDbCommand();
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = String.Format("Select Z_NOM_FICH_PROVENANCE,Z_GENERATEUR_FICHIER_IDSIH from z_refhelionhn_{0} Group by Z_NOM_FICH_PROVENANCE,Z_GENERATEUR_FICHIER_IDSIH", tableSuffix);
                    using (reader = command.ExecuteReader())
                    {
                        string extractedFile = string.Empty;
                        while (reader.Read())
                        {
                            // The package file is the source name plus .rss in the chosen folder,
                            // and the second column supplies expectedHash. Every package is
                            // unpacked into the same LID folder, which is cleared first, so only
                            // the current package's files exist while its rows are read.
                            extractedFile = ExtractPackageFile(Path.Combine(directory, reader[$"Z_NOM_FICH_PROVENANCE"].ToString() + $".rss"), reader[$"Z_GENERATEUR_FICHIER_IDSIH"].ToString(), workDirectory);
                            System.Text.Encoding encoding = new System.Text.UTF8Encoding(false);
                            // The output is opened in append mode for each package, so lines from
                            // earlier packages and earlier calls are kept. ImportDataPackage
                            // deletes the file once before its first call.
                            using (StreamWriter writer = new StreamWriter(outputFile, true, System.Text.Encoding.Default))
                            {
                                // File.Open with only a mode opens for read and write with no
                                // sharing, so the extracted file must be writable and not held
                                // open elsewhere.
                                using (BinaryReader binaryReader = new BinaryReader(System.IO.File.Open(extractedFile, FileMode.Open)))
                                {
                                    using (OleDbCommand structureCommand = new OleDbCommand())
                                    {
                                        structureCommand.Connection = connection;
                                        structureCommand.CommandText = String.Format("Select Z_SEMA,Z_DEBUT_FIN_STRUCTURE from z_refhelionhn_{0} where Z_NOM_FICH_PROVENANCE = ?", tableSuffix);
                                        structureCommand.Parameters.AddWithValue("@source", reader[$"Z_NOM_FICH_PROVENANCE"].ToString());
                                        using (OleDbDataReader structureReader = structureCommand.ExecuteReader())
                                        {
                                            String record = String.Empty;

                                            while (structureReader.Read())
                                            {
                                                // Z_DEBUT_FIN_STRUCTURE holds a start offset and a
                                                // byte count separated by '?'; "120?300" seeks to
                                                // byte 120 and reads 300 bytes. The decoded record
                                                // must be at least 47 characters long, since
                                                // Substring(27, 20) takes characters 27 to 46.
                                                String[] bounds = structureReader[$"Z_DEBUT_FIN_STRUCTURE"].ToString().Split($"?".ToCharArray());
                                                binaryReader.BaseStream.Seek(Convert.ToInt32(bounds[0]), SeekOrigin.Begin);
                                                record = encoding.GetString(binaryReader.ReadBytes(Convert.ToInt32(bounds[1])));
                                                // Line layout: suffix, a comma, Z_SEMA, then
                                                // ;;Sejour;;, the 20-character slice, ;; and the
                                                // full record.
                                                writer.WriteLine("{0},{1};;Sejour;;{2};;{3}", tableSuffix, structureReader[$"Z_SEMA"].ToString(),
                                                    record.Substring(27, 20), record);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Appends one line per z_refhelionhn row whose Z_SEMASEJOUR equals stayKey, reading that
        /// row's byte range from stayFile. Unlike ExportStructures, it reads a single fixed file
        /// with no extraction or hash check. Each line holds DTBSORTIE01, stayKey and the
        /// 20-character slice, comma-separated, followed by the full record.
        /// </summary>
        private void ExportStay(String connectionString, String stayFile, String stayKey,
            String outputFile)
        {
            AccesBD database = new AccesBD(connectionString);
            OleDbConnection connection = null;
            OleDbCommand command = null;
            OleDbDataReader reader = null;
            try
            {
                using (connection = new OleDbConnection(connectionString))
                {

                    command = new OleDbCommand();
                    connection.Open();
                    command.Connection = connection;
                    command.CommandText = "Select Z_DEBUT_FIN_STRUCTURE from z_refhelionhn where Z_SEMASEJOUR = ?";
                    command.Parameters.AddWithValue("@stayKey", stayKey);
                    using (reader = command.ExecuteReader())
                    {
                        using (StreamWriter writer = new StreamWriter(outputFile, true, System.Text.Encoding.Default))
                        {
                            while (reader.Read())
                            {
                                System.Text.Encoding encoding = new System.Text.UTF8Encoding(false);
                                // stayFile is reopened for each row and closed by the using block.
                                // With no sharing requested, it must not be held open by another
                                // process, and it must be writable.
                                using (BinaryReader binaryReader = new BinaryReader(System.IO.File.Open(stayFile, FileMode.Open)))
                                {
                                    string record = string.Empty;
                                    // Same start and length pair as in ExportStructures.
                                    String[] bounds = reader[$"Z_DEBUT_FIN_STRUCTURE"].ToString().Split($"?".ToCharArray());
                                    binaryReader.BaseStream.Seek(Convert.ToInt32(bounds[0]), SeekOrigin.Begin);
                                    record = encoding.GetString(binaryReader.ReadBytes(Convert.ToInt32(bounds[1])));
                                    writer.WriteLine("DTBSORTIE01,{0},{1},{2}", stayKey, record.Substring(27, 20), record);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Entry point for the package path. After loading the reference file it empties
        /// Z_refManche and rebuilds Postime.txt from three sources: the DTBSORTIE01 structures, the
        /// structures of each source listed in Z_DATABASES and the stays of each Z_CDATA in Z_DME.
        /// It then imports that file as Z_refManche, reformats four date columns and fills
        /// Z_SEMASEJOUR. It returns ImportReferenceFile's nonzero code or 0; unlike ProcessRecords,
        /// later failures are thrown rather than returned as codes.
        /// </summary>
        internal int ImportDataPackage(string connectionString, string schemaDirectory, string workDirectory, string targetDirectory, string sourceFile, string stayFile, string sourceDirectory)
        {
            AccesBD database = new QUATEVIA.API.PP.UTILS.BD.AccesBD(connectionString);
            int result = ImportReferenceFile(workDirectory, schemaDirectory, connectionString, sourceFile);
            if (result != 0)
            {
                return result;
            }

            if (database.TableExists(String.Format($"Z_refManche")))
            {
                database.doREQ_ACT($"delete from Z_refManche");
            }
            // Path.Combine is used here, while WriteExportSchema concatenates workDirectory with
            // Schema.ini. workDirectory must therefore end with a separator for Schema.ini to land
            // beside Postime.txt.
            String exportFile = Path.Combine(workDirectory, $"Postime.txt");
            if (File.Exists(exportFile))
            {
                File.Delete(exportFile);
            }
            // DTBSORTIE01 is exported first, which makes ExportStructures read from the z_rslpart
            // folder for these packages.
            ExportStructures(connectionString, $"DTBSORTIE01", workDirectory, sourceDirectory, exportFile);
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                OleDbCommand command = new OleDbCommand();
                connection.Open();
                command.Connection = connection;
                // Sources whose identification is the all-space value or '0' are skipped. The
                // grouping gives one ExportStructures call per distinct source name.
                command.CommandText = $"Select Z_Nom_Fich_Provenance from Z_DATABASES where z_identification <> '                               ' and z_identification <> '0' group by Z_Nom_Fich_Provenance";
                using (OleDbDataReader reader = command.ExecuteReader())
                {
                    string tableSuffix = string.Empty;
                    while (reader.Read())
                    {
                        tableSuffix = reader[$"Z_Nom_Fich_Provenance"].ToString();
                        ExportStructures(connectionString, tableSuffix, workDirectory, sourceDirectory, exportFile);
                    }
                }
            }
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                OleDbCommand command = new OleDbCommand();
                connection.Open();
                command.Connection = connection;
                // One ExportStay call runs per distinct Z_CDATA value, each appending its lines to
                // the same export file after the structure lines.
                command.CommandText = $"Select Z_CDATA from Z_DME group by Z_CDATA";
                using (OleDbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ExportStay(connectionString, stayFile, reader[$"Z_CDATA"].ToString(), exportFile);
                    }
                }
            }
            // The schema is written after all appends and before the import, since the import
            // reads Postime.txt through it.
            WriteExportSchema(workDirectory);
            database.ImporterFichier(exportFile, $"Z_refManche", 1);
            // The table is created here only if the import did not produce it, with every column
            // as MEMO. Z_nometab, Z_AM, Z_MR and Z_SEMA match columns 2 to 5 declared in
            // WriteExportSchema.
            if (!database.TableExists($"Z_refManche"))
            {
                database.doREQ_ACT($"CREATE TABLE Z_refManche (" +
                    $"IDENTITE mEMO ," +
                    $"Z_nometab mEMO ," +
                    $"Z_AM mEMO," +
                    $"Z_MR mEMO," +
                    $"Z_SEMA mEMO," +
                    $"Z_SNISEM mEMO," +
                    $"Z_NAISSANCE mEMO," +
                    $"Z_NAISSANCE_ENFANT mEMO," +
                    $"Z_ENTREE mEMO," +
                    $"Z_SORTIE_R mEMO," +
                    $"Z_CODE_CP_G42 mEMO," +
                    $"Z_SEJOUR mEMO," +
                    $"Z_CD1 mEMO," +
                    $"Z_CD2 mEMO," +
                    $"Z_CD3 mEMO," +
                    $"Z_CD4 mEMO," +
                    $"Z_CD5 mEMO," +
                    $"Z_CD6 mEMO," +
                    $"Z_CD7 mEMO," +
                    $"Z_CD8 mEMO," +
                    $"Z_CD9 mEMO," +
                    $"Z_CD10 mEMO," +
                    $"Z_CD11 mEMO," +
                    $"Z_CD12 mEMO," +
                    $"Z_CD13 mEMO," +
                    $"Z_CD14 mEMO," +
                    $"Z_CD15 mEMO," +
                    $"Z_CD16 mEMO," +
                    $"Z_CD17 mEMO," +
                    $"Z_CD18 mEMO," +
                    $"Z_CD19 mEMO," +
                    $"Z_CD20 mEMO," +
                    $"Z_CD21 mEMO," +
                    $"Z_CD22 mEMO," +
                    $"Z_CD23 mEMO," +
                    $"Z_CD24 mEMO," +
                    $"Z_CD25 mEMO," +
                    $"Z_CD26 mEMO," +
                    $"Z_CD27 mEMO," +
                    $"Z_CD28 mEMO," +
                    $"Z_CD29 mEMO," +
                    $"Z_CD30 mEMO," +
                    $"Z_CD31 mEMO," +
                    $"Z_CD32 mEMO," +
                    $"Z_CD33 mEMO," +
                    $"Z_CD34 mEMO," +
                    $"Z_CD35 mEMO," +
                    $"Z_CD36 mEMO," +
                    $"Z_CD37 mEMO," +
                    $"Z_CD38 mEMO," +
                    $"Z_CD39 mEMO," +
                    $"Z_CD40 mEMO," +
                    $"Z_CD41 mEMO," +
                    $"Z_CD42 mEMO," +
                    $"Z_CD43 mEMO," +
                    $"Z_CD44 mEMO," +
                    $"Z_CD45 mEMO," +
                    $"Z_CD46 mEMO," +
                    $"Z_CD47 mEMO," +
                    $"Z_CD48 mEMO," +
                    $"Z_CD49 mEMO," +
                    $"Z_CD50 mEMO," +
                    $"Z_SNIIPP mEMO," +
                    $"Z_DP mEMO," +
                    $"Z_DR mEMO," +
                    $"Z_LM mEMO," +
                    $"Z_MDADATED mEMO," +
                    $"Z_MSORTIE mEMO," +
                    $"Z_MDATRANS_M mEMO," +
                    $"Z_MDATRANS_O mEMO," +
                    $"Z_PRI_PRIVEE mEMO," +
                    $"Z_GENDEB mEMO," +
                    $"Z_SAL mEMO," +
                    $"Z_GENDRG mEMO," +
                    $"Z_dtxdate mEMO," +
                    $"Z_GENG mEMO," +
                    $"Z_NIR mEMO," +
                    $"Z_MDEPART mEMO," +
                    $"Z_BEBNE mEMO," +
                    $"Z_MD mEMO," +
                    $"Z_SEA mEMO," +
                    $"Z_ARE mEMO," +
                    $"Z_SEANAI1 mEMO," +
                    $"Z_SEADC1 mEMO" +
                 $")");
            }

            // These four updates rewrite yyyymmdd text in Z_ENTREE, Z_SORTIE_R, Z_LM and Z_MSORTIE
            // as yyyy/mm/dd passed through Format with FORMAT_DATE_SHORT. ProcessRecords applies
            // the same conversion to Z_LM.
            database.doREQ_ACT($"update Z_refManche set z_ENTREE = format(mid(z_entree,1,4) & '" + $"/" + @"' & mid(z_entree,5,2) & '" + $"/" + @"' & mid(z_entree,7,2),FORMAT_DATE_SHORT)");
            database.doREQ_ACT($"update Z_refManche set Z_SORTIE_R = format(mid(Z_SORTIE_R,1,4) & '" + $"/" + @"' & mid(Z_SORTIE_R,5,2) & '" + $"/" + @"' & mid(Z_SORTIE_R,7,2),FORMAT_DATE_SHORT)");
            database.doREQ_ACT($"update Z_refManche set Z_LM = format(mid(Z_LM,1,4) & '" + $"/" + @"' & mid(Z_LM,5,2) & '" + $"/" + @"' & mid(Z_LM,7,2),FORMAT_DATE_SHORT)");
            database.doREQ_ACT($"update Z_refManche set Z_MSORTIE = format(mid(Z_MSORTIE,1,4) & '" + $"/" + @"' & mid(Z_MSORTIE,5,2) & '" + $"/" + @"' & mid(Z_MSORTIE,7,2),FORMAT_DATE_SHORT)");
            database.doREQ_ACT("");
            // Runs last so that Z_SEMASEJOUR is copied from the imported Z_SEMA values.
            UpdateStayKeys(connectionString);
            return 0;
        }

        /// <summary>
        /// Declares Postime.txt as headerless ANSI text with five named text columns: F1,
        /// Z_nometab, Z_AM, Z_MR and Z_SEMA. The file is deleted and rewritten each time with only
        /// this one section.
        /// </summary>
        private void WriteExportSchema(String workDirectory)
        {
            try
            {
                string schemaFile = workDirectory + $"Schema.ini";
                if (File.Exists(schemaFile))
                {
                    File.Delete(schemaFile);
                }
                using (StreamWriter writer = new StreamWriter(schemaFile, false, System.Text.Encoding.Default))
                {
                    writer.WriteLine("[Postime.txt]");
                    // Postime.txt is written comma-separated (ExportStructures, ExportStay).
                    writer.WriteLine("Format=CSVDelimited");
                    writer.WriteLine("ColNameHeader=False");
                    writer.WriteLine("Col1=F1 Text");
                    writer.WriteLine("CharacterSet=ANSI");
                    writer.WriteLine("Col2=Z_nometab Text");
                    writer.WriteLine("Col3=Z_AM Text");
                    writer.WriteLine("Col4=Z_MR Text");
                    writer.WriteLine("Col5=Z_SEMA Text");
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Copies Z_SEMA into Z_SEMASEJOUR for each Z_refManche row, with one UPDATE per row keyed
        /// by identite, while the reader stays open on a separate connection. Rows that share an
        /// identite all end up with the Z_SEMA of whichever of them is read last. Exceptions
        /// surface as a plain Exception carrying the caught message and the caught exception's
        /// InnerException.
        /// </summary>
        private void UpdateStayKeys(String connectionString)
        {
            OleDbConnection connection = null;
            OleDbCommand command = null;
            OleDbDataReader reader = null;
            try
            {
                connection = new OleDbConnection(connectionString);
                connection.Open();
                command = new OleDbCommand();
                command.Connection = connection;
                command.CommandText = $"select Z_SEMA,identite from Z_refManche";
                reader = command.ExecuteReader();
                AccesBD database = new AccesBD(connectionString);
                while (reader.Read())
                {
                    database.doREQ_ACT(String.Format("update Z_refManche set Z_SEMASEJOUR = '{0}' where identite = '{1}'", reader[$"Z_SEMA"].ToString().Replace("'", "''"), reader[$"identite"].ToString().Replace("'", "''")));
                }
                reader.Close();
                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (command != null)
                {
                    command.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
    }
}
