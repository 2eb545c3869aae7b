/*
 * Gives async access to a local SQLite database of diagnostic variables, the PIDs that return them
 * and trouble-code descriptions. One static connection is opened lazily on first use, and a
 * missing database file is first copied from an embedded resource. Each query picks the English or
 * Portuguese description column from the language that getCultureInfo resolves and caches.
 */
using Jalrevio.Scanner.NeroSimple.Core.Models;
using Jalrevio.Scanner.NeroSimple.Core.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Jalrevio.Scanner.NeroSimple.Core.Data
{
    public class ScannerDBContext
    {
        /// <summary>
        /// Runs once, on first access to Database, for all instances. The connection opens
        /// read-write, creates the file if it is absent, uses a shared cache and passes the
        /// database password as its key.
        /// </summary>
        private static readonly Lazy<SQLiteAsyncConnection> lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
        {

            if (!File.Exists(Constants.DatabasePath))
                CopyDBFromResources();

            return new SQLiteAsyncConnection(new SQLiteConnectionString(
                                            Constants.DatabasePath,
                                            SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache,
                                            true,
                                             Constants.DatabasePassword,
                                            null,
                                            null,
                                            null,
                                            "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff",
                                            true
                                            ));
        });

        private static SQLiteAsyncConnection Database => lazyInitializer.Value;
        private static bool initialized = false;

        private string StoredLang;

        public ScannerDBContext()
        {
            // Table creation starts without being awaited, so a query issued straight after
            // construction can run before it finishes.
            Utils.TaskExtensions.SafeFireAndForget(InitializeAsync(), false);
        }

        private async Task InitializeAsync()
        {
            if (!initialized)
            {
                // The DTCs table read by fetchDTCFromCode is not in this list, so it comes only
                // from the embedded database.
                await Database.CreateTablesAsync(CreateFlags.None, typeof(PID), typeof(Rel_PID_Variable), typeof(Variable)).ConfigureAwait(false);
                initialized = true;
            }
        }

        /// <summary>
        /// Overwrites any existing database file with the embedded copy, which also resets the data
        /// to the shipped state.
        /// </summary>
        public static void CopyDBFromResources()
        {
            if (File.Exists(Constants.DatabasePath))
                File.Delete(Constants.DatabasePath);

            using (Stream stream = typeof(ScannerDBContext).GetTypeInfo().Assembly.GetManifestResourceStream("Jalrevio.Scanner.NeroSimple.Core.Resources.ScannerDBe.db3"))
            {
                stream.Seek(0, SeekOrigin.Begin);

                using (FileStream fs = File.Create(Constants.DatabasePath))
                {
                    stream.CopyTo(fs);
                }
            }
        }

        public async Task<Variable> fetchVariable(int variableId)
        {
            // The chosen description column is aliased to Var_Desc, so the mapped Variable carries
            // its text in Var_Desc in either language. No match gives null.
            return (await Database.QueryAsync<Variable>("SELECT Variable_Id, " + (getCultureInfo() == "en" ? "Var_Desc_En" : "Var_Desc") + " AS Var_Desc, Min, Max, Eng_Unit, Interpretation_Id, Formula_Id, Is_Plottable " +
                                            $"FROM Variable WHERE Variable_Id={variableId} LIMIT 1")).FirstOrDefault();
        }

        public async Task<PID> fetchPIDFromVarId(int variableId)
        {
            // Because of the left join, a link row whose PID is absent still yields a row, mapped
            // to a PID with default fields. No link row gives null.
            return (await Database.QueryAsync<PID>($"SELECT PID.* from Rel_PID_Variable r LEFT JOIN PID ON PID.PID_Id=r.PID_Id WHERE r.Variable_Id={variableId} LIMIT 1")).FirstOrDefault();
        }

        public async Task<List<Variable>> fetchAllVariables()
        {
            return await Database.QueryAsync<Variable>("SELECT Variable_Id, " + (getCultureInfo() == "en" ? "Var_Desc_En" : "Var_Desc") + " AS Var_Desc, Min, Max, Eng_Unit, Interpretation_Id, Formula_Id, Is_Plottable " +
                                            " FROM Variable");
        }

        public async Task<List<Variable>> fetchVariablesFromPIDs(List<int> variableIds)
        {
            // The ids are used as PID ids. A list of 12 and 13 becomes "12,13", and the query
            // returns each variable linked to PID 12 or 13, once per link.
            string variableIdsParam = String.Join(",", variableIds.Select(i => $"{i}").ToList());

            return await Database.QueryAsync<Variable>("SELECT v.Variable_Id, " + (getCultureInfo() == "en" ? "v.Var_Desc_En" : "v.Var_Desc") + " AS Var_Desc, v.Min, v.Max, v.Eng_Unit, v.Interpretation_Id, v.Formula_Id, v.Is_Plottable " +
                                            " FROM Variable v INNER JOIN Rel_PID_Variable rpv " +
                                            "ON rpv.Variable_Id=v.Variable_Id WHERE rpv.PID_Id IN (" + variableIdsParam + ")");
        }

        public async Task<DTC> fetchDTCFromCode(string DTC_Code)
        {
            DTC dtc = (await Database.QueryAsync<DTC>("SELECT d.DTC_Id, d.Make, d.DTC_Code, " + (getCultureInfo() == "en" ? "d.DTC_Desc_En" : "d.DTC_Desc") + " AS DTC_Desc " +
                                            " FROM DTCs d WHERE d.DTC_Code=? LIMIT 1", DTC_Code)).FirstOrDefault();

            // An unknown code still returns a DTC holding the code and a not-found text in the
            // current language, so callers never get null.
            if (dtc == null)
                dtc = new DTC() { DTC_Code = DTC_Code, DTC_Desc = getCultureInfo() == "en" ? "Description not found" : "Descrição não encontrada" };  //takes code as code if cannot get the correct description

            return dtc;
        }

        public string getCultureInfo()
        {
            // The language is resolved once per instance and then reused, even if the current
            // culture changes later.
            if (!string.IsNullOrEmpty(StoredLang))
                return StoredLang;

            // Only the cultures pt, pt-BR and pt-PT give "pt". Any other, such as fr-FR or pt-AO,
            // gives "en".
            if (CultureInfo.CurrentCulture.Name.Equals(CultureInfo.GetCultureInfo("pt").Name) || CultureInfo.CurrentCulture.Name.Equals(CultureInfo.GetCultureInfo("pt-BR").Name) || CultureInfo.CurrentCulture.Name.Equals(CultureInfo.GetCultureInfo("pt-PT").Name))
                StoredLang = "pt";
            else
                StoredLang = "en";

            return StoredLang;
        }
    }
}
