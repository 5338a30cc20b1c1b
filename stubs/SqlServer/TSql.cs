// STAND-IN for SQL Server: MariaDB runs the project's SQL in MSSQL mode, and this piece turns the two
// T-SQL forms MariaDB lacks into statements it runs: "If Exists(<query>) <statement> ELSE <statement>"
// (the probe is evaluated, the chosen branch is run) and a number run into a keyword ("2AS" -> "2 AS");
// it also quotes the alias DIV, a plain name in T-SQL but an operator in MariaDB.
// It also runs parameterised statements (@P0, @P1, ...) for the project's new SQL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace SqlServer
{
    #region CLASS TSql
    public static class TSql
    {
        #region Global Variables
        private static readonly Regex oRunIn = new Regex(@"'(?:[^']|'')*'|\b(\d+)(AS|AND)\b|\bDIV\b", RegexOptions.IgnoreCase);
        private static readonly Regex oIfExists = new Regex(@"^\s*If\s+Exists\s*\(", RegexOptions.IgnoreCase);
        #endregion

        #region T-SQL Translation
        /// <summary>Splits a batch into its statements at the semicolons outside quotes.</summary>
        public static List<string> Split(string sBatch)
        {
            List<string> arStatements = new List<string>();
            bool bQuote = false;
            int iStart = 0;
            for (int i = 0; i <= sBatch.Length; i++)
            {
                if (i < sBatch.Length && sBatch[i] == '\'') bQuote = !bQuote;
                if (i == sBatch.Length || (sBatch[i] == ';' && !bQuote))
                {
                    string sStatement = sBatch.Substring(iStart, i - iStart);
                    if (sStatement.Trim().Length > 0) arStatements.Add(sStatement);
                    iStart = i + 1;
                }
            }
            return arStatements;
        }

        /// <summary>Returns the statement MariaDB runs for a T-SQL statement (empty when no branch is left to run).</summary>
        public static string Translate(DbConnection oConn, string sStatement)
        {
            string sSQL = oRunIn.Replace(sStatement, m => m.Groups[1].Success ? m.Groups[1].Value + " " + m.Groups[2].Value : m.Value[0] == '\'' ? m.Value : "\"" + m.Value + "\"");
            Match oMatch = oIfExists.Match(sSQL);
            if (!oMatch.Success) return sSQL;
            int iClose = FindTopLevel(sSQL, oMatch.Length, ")");
            if (iClose < 0) throw new Exception("Unbalanced If Exists probe: " + sStatement);
            string sProbe = sSQL.Substring(oMatch.Length, iClose - oMatch.Length);
            string sRest = sSQL.Substring(iClose + 1);
            int iElse = FindTopLevel(sRest, 0, "ELSE");
            DataTable oDt = Query(oConn, "SELECT EXISTS(" + sProbe + ")");
            if (Convert.ToInt32(oDt.Rows[0][0]) == 1) return iElse < 0 ? sRest : sRest.Substring(0, iElse);
            return iElse < 0 ? string.Empty : Translate(oConn, sRest.Substring(iElse + 4));
        }

        private static int FindTopLevel(string sSQL, int iStart, string sWord)
        {
            int iDepth = 0;
            bool bQuote = false;
            for (int i = iStart; i < sSQL.Length; i++)
            {
                char c = sSQL[i];
                if (c == '\'') bQuote = !bQuote;
                if (bQuote || c == '\'') continue;
                if (c == '(') iDepth++;
                else if (c == ')' && iDepth-- == 0 && sWord == ")") return i;
                else if (iDepth == 0 && sWord != ")" && string.Compare(sSQL, i, sWord, 0, sWord.Length, StringComparison.OrdinalIgnoreCase) == 0
                    && (i == 0 || !IsWordChar(sSQL[i - 1])) && (i + sWord.Length >= sSQL.Length || !IsWordChar(sSQL[i + sWord.Length]))) return i;
            }
            return -1;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
        #endregion

        #region Parameterised Statements
        /// <summary>Runs a query whose values are given as parameters @P0, @P1, ...; opens and closes the connection when it is closed.</summary>
        public static DataTable Query(DbConnection oConn, string sSQL, params object[] arValues)
        {
            DataTable oDt = new DataTable();
            bool bOpen = oConn.State != ConnectionState.Open;
            if (bOpen) oConn.Open();
            try
            {
                using (DbCommand oCmd = CreateCommand(oConn, null, sSQL, arValues))
                using (DbDataReader oReader = oCmd.ExecuteReader())
                {
                    oDt.Load(oReader);
                }
            }
            finally
            {
                if (bOpen) oConn.Close();
            }
            return oDt;
        }

        /// <summary>Runs a statement with parameters @P0, @P1, ... inside the given open transaction; returns the rows affected.</summary>
        public static int Execute(DbTransaction oTrans, string sSQL, params object[] arValues)
        {
            using (DbCommand oCmd = CreateCommand(oTrans.Connection, oTrans, sSQL, arValues))
            {
                return oCmd.ExecuteNonQuery();
            }
        }

        private static DbCommand CreateCommand(DbConnection oConn, DbTransaction oTrans, string sSQL, object[] arValues)
        {
            DbCommand oCmd = oConn.CreateCommand();
            oCmd.CommandText = sSQL;
            oCmd.Transaction = oTrans;
            for (int i = 0; i < arValues.Length; i++)
            {
                DbParameter oParam = oCmd.CreateParameter();
                oParam.ParameterName = "@P" + i.ToString();
                oParam.Value = arValues[i] ?? DBNull.Value;
                oCmd.Parameters.Add(oParam);
            }
            return oCmd;
        }
        #endregion
    }
    #endregion
}
