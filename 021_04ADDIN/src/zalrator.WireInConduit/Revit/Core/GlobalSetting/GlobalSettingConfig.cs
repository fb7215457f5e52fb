/*
 * Creates the global parameters the wire tools rely on and reads them back as typed, cleaned-up
 * values. WireGlobalParameter runs four transactions, one per parameter family, inside a
 * transaction group. Each parameter object delegates its work to GlobalParameterService through
 * AbstractGlobalParameter. The nested static classes build a fresh parameter object on every call
 * and return its value, or the parameter's built-in default when the document lacks it. Some
 * readers clamp the value or strip spaces. Multiply and CheckForZalratorSuffix can write to the
 * document, so they need an open transaction.
 */
using Autodesk.Revit.DB;
using zalrator.WireInConduit.Revit.Core.GlobalSetting.Parameters;
using zalrator.WireInConduit.Revit.Services;
using System;
using System.Linq;

namespace zalrator.WireInConduit.Revit.Core.GlobalSetting
{
    class GlobalSettingConfig
    {
        /// <summary>
        /// Método para criar os parâmetros globais.
        /// </summary>
        /// <param name="document"></param>
        public static void WireGlobalParameter(Document document)
        {
            // Assimilate merges the four committed inner transactions into one undo entry, so the
            // user sees a single "Global Parameter" step instead of four.
            using (var tg = new TransactionGroup(document))
            {
                tg.Start("Global Parameter");
                WireLengthGlobalParameter(document);
                WireTagGlobalParameter(document);
                WireColorParameters(document);
                WireDataGlobalParameter(document);
                tg.Assimilate();
            }
        }

        /// <summary>
        /// Creates both Yes/No color flags, branch then feeder, in one transaction of their own.
        /// </summary>
        private static void WireColorParameters(Document document)
        {
            using (var transaction = new Transaction(document))
            {
                transaction.Start("Global Parameters");
                new WireColorBranch().Create(document);
                new WireColorFeeder().Create(document);
                transaction.Commit();
            }
        }

        private static void WireLengthGlobalParameter(Document document)
        {
            // Each entry's Create hands its own Setting to GlobalParameterService.Create. Adding a
            // parameter to this group only needs a new entry in this array.
            var parameters = new IGlobalParameter[] {
                new WireLengthMultiply(),
                new WireLengthColorFa(),
                new WireLengthColorFb(),
                new WireLengthColorFc(),
                new WireLengthColorN(),
                new WireLengthColorT(),
                new WireLengthColorR(),
            };

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create WireLength Parameter");
                foreach (var parameter in parameters)
                    parameter.Create(document);
                transaction.Commit();
            }
        }

        private static void WireTagGlobalParameter(Document document)
        {
            var parameters = new IGlobalParameter[] {
                new WireTagDefault(),
                new WireTagLength(),
                new WireTagPrefix(),
                new WireTagReturnCircuit(),
                new WireTagReturnJoin(),
                new WireTagRotation(),
                new WireTagSuffix(),
            };

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create WireTag Parameter");
                foreach (var parameter in parameters)
                    parameter.Create(document);
                transaction.Commit();
            }
        }

        private static void WireDataGlobalParameter(Document document)
        {
            var parameters = new IGlobalParameter[] {
                new WireDataSeparator(),
            };

            using (var transaction = new Transaction(document))
            {
                transaction.Start("Create WireData Parameter");
                foreach (var parameter in parameters)
                    parameter.Create(document);
                transaction.Commit();
            }
        }

        /// <summary>
        /// WireTag Suffix still can have zalrator
        /// Workarround to clean the zalrator from the global setting
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public static bool CheckForZalratorSuffix(Document document)
        {
            // Suffix has already had its spaces removed, so " zalrator " also matches here. The
            // comparison is ordinal and case-sensitive, so "Zalrator" does not match.
            var currentSufix = WireTag.Suffix(document);
            if (currentSufix.Equals("zalrator"))
            {
                var parameter = new WireTagSuffix();
                // Set writes nothing if the suffix parameter is missing from the document. The
                // method still returns true in that case.
                parameter.Set(document, "");
                return true;
            }
            return false;
        }

        public static class WireLength
        {
            /// <summary>
            /// Clamps the stored factor to the range 0.5 to 1.5 and writes any corrected value
            /// back. For example, a stored 2.0 becomes 1.5 and a stored 0.2 becomes 0.5, both saved
            /// to the document. A stored 1.0 is returned untouched.
            /// </summary>
            public static double Multiply(Document document)
            {
                var parameter = new WireLengthMultiply();
                var value = parameter.Get(document);
                if (value < 0.5)
                {
                    value = 0.5;
                    parameter.Set(document, value);
                }
                if (value > 1.5)
                {
                    value = 1.5;
                    parameter.Set(document, value);
                }
                return value;
            }
        }

        public static class WireColor
        {
            /// <summary>
            /// Color names are returned exactly as stored, without the space stripping the tag
            /// readers apply.
            /// </summary>
            public static string Fa(Document document) => new WireLengthColorFa().Get(document);
            public static string Fb(Document document) => new WireLengthColorFb().Get(document);
            public static string Fc(Document document) => new WireLengthColorFc().Get(document);
            public static string N(Document document) => new WireLengthColorN().Get(document);
            public static string T(Document document) => new WireLengthColorT().Get(document);
            public static string R(Document document) => new WireLengthColorR().Get(document);
        }

        public static class WireTag
        {
            /// <summary>
            /// Zero and negative lengths come back as 0, for example -10 gives 0. Unlike Multiply,
            /// the corrected value is not written back.
            /// </summary>
            public static double Length(Document document)
            {
                var value = new WireTagLength().Get(document);
                if (value <= 0) 
                    value = 0;
                return value;
            }

            public static bool ReturnJoin(Document document) => new WireTagReturnJoin().Get(document);
            public static bool ReturnCircuit(Document document) => new WireTagReturnCircuit().Get(document);
            /// <summary>
            /// Replace removes only the space character, so "W - " becomes "W-" while tabs stay in
            /// place.
            /// </summary>
            public static string Suffix(Document document) => new WireTagSuffix().Get(document).Replace(" ", "");
            public static string Preffix(Document document) => new WireTagPrefix().Get(document).Replace(" ", "");
            public static string Default(Document document) => new WireTagDefault().Get(document).Replace(" ", "");
            public static bool IsRotation(Document document) => new WireTagRotation().Get(document);
        }

        public static class WireData
        {
            /// <summary>
            /// Returns ".." when the document has no separator parameter, because that is the
            /// default WireDataSeparator declares.
            /// </summary>
            public static string GetSeparator(Document document) => new WireDataSeparator().Get(document).Replace(" ", "");
        }
    }
}
