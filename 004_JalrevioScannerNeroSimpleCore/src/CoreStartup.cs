/*
 * Gives the core one shared database context and a two-letter UI language code, each worked out on
 * first access and then kept in static fields. Later reads return the stored value, so a culture
 * change after the first read of AppCultureInfo does not change the result.
 */
using System;
using System.Globalization;
using Jalrevio.Scanner.NeroSimple.Core.Data;

namespace Jalrevio.Scanner.NeroSimple.Core
{
    public class CoreStartup
    {
        static ScannerDBContext db;

        public static ScannerDBContext Database
        {
            get
            {
                // The context is created lazily on the first read of Database, and every later
                // read returns that same instance.
                if (db == null)
                {
                    db = new ScannerDBContext();
                }

                return db;
            }
        }

        static string _CachedLang;

        public static string AppCultureInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(_CachedLang))
                    return _CachedLang;

                // Only the names "pt", "pt-BR" and "pt-PT" give "pt". For example, "pt-BR" yields
                // "pt", while "en-US" or "fr-FR" yield "en".
                if (CultureInfo.CurrentCulture.Name.Equals(CultureInfo.GetCultureInfo("pt").Name) ||
                CultureInfo.CurrentCulture.Name.Equals(CultureInfo.GetCultureInfo("pt-BR").Name) ||
                CultureInfo.CurrentCulture.Name.Equals(CultureInfo.GetCultureInfo("pt-PT").Name))
                {
                    _CachedLang = "pt";
                }
                else
                {
                    _CachedLang = "en";
                }

                return _CachedLang;
            }
        }
    }
}
