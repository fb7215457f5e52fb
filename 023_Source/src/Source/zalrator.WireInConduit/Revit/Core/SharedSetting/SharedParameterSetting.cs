/*
 * Creates the wire global parameters in a document and provides static readers for them.
 * CreateParameters runs four committed transactions, one per parameter family, inside a
 * transaction group that Assimilate merges into a single undo entry. Each nested access class
 * builds a fresh parameter object per call and reads through it, in some cases clamping the value
 * or replacing a table string in it. GetLengthMultiplier writes a clamped value back, so it needs
 * an open transaction when the stored value is out of range.
 */
using Autodesk.Revit.DB;
using zalrator.Revit.ExtensibleParameter.Services;
using zalrator.WireInConduit.Revit.Core.SharedSetting.Parameters;
using Resources;
using Core = zalrator.WireInConduit.Revit.Core;

namespace CircuitParameterHelpers
{
    internal class ParameterInitializer
    {
        public static void CreateParameters(Document document)
        {
            using (TransactionGroup transactionGroup = new(document))
            {
                transactionGroup.Start(StringTable.dK());

                CreateWireLengthParameters(document);
                CreateWireTagParameters(document);
                CreateWireColorParameters(document);
                CreateDataSeparatorParameters(document);

                // Assimilate merges the four committed inner transactions into one undo entry that
                // carries the group's name.
                transactionGroup.Assimilate();
            }
        }

        private static void CreateWireColorParameters(Document document)
        {
            using Transaction transaction = new(document);
            // Creating global parameters modifies the document, so each helper wraps its creations
            // in its own transaction and commits it before the next helper runs.
            transaction.Start(StringTable.dk());



            new Core.GlobalSetting.Parameters.WireColorBranch().Create(document);
            new Core.GlobalSetting.Parameters.WireColorFeeder().Create(document);

            transaction.Commit();
        }

        private static void CreateWireLengthParameters(Document document)
        {
            // Creation follows this array; a length parameter left out of it is not created here,
            // and its reads return the Setting default until the parameter exists.
            var parameters = new Core.GlobalSetting.Parameters.IGlobalParameter[]
            {
                new Core.GlobalSetting.Parameters.WireLengthMultiply(),
                new Core.GlobalSetting.Parameters.WireLengthColorFa(),
                new Core.GlobalSetting.Parameters.WireLengthColorFb(),
                new Core.GlobalSetting.Parameters.WireLengthColorFc(),
                new Core.GlobalSetting.Parameters.WireLengthColorN(),
                new Core.GlobalSetting.Parameters.WireLengthColorT(),
                new Core.GlobalSetting.Parameters.WireLengthColorR(),
            };

            using Transaction transaction = new(document);
            transaction.Start(StringTable.dL());

            foreach (var param in parameters)
            {
                param.Create(document);
            }

            transaction.Commit();
        }

        private static void CreateWireTagParameters(Document document)
        {
            // All seven tag parameters share one transaction, so they are committed together.
            var parameters = new Core.GlobalSetting.Parameters.IGlobalParameter[]
            {
                new Core.GlobalSetting.Parameters.WireTagDefault(),
                new Core.GlobalSetting.Parameters.WireTagLength(),
                new Core.GlobalSetting.Parameters.WireTagPrefix(),
                new Core.GlobalSetting.Parameters.WireTagReturnCircuit(),
                new Core.GlobalSetting.Parameters.WireTagReturnJoin(),
                new Core.GlobalSetting.Parameters.WireTagRotation(),
                new Core.GlobalSetting.Parameters.WireTagSuffix(),
            };

            using Transaction transaction = new(document);
            transaction.Start(StringTable.dl());

            foreach (var param in parameters)
            {
                param.Create(document);
            }

            transaction.Commit();
        }

        private static void CreateDataSeparatorParameters(Document document)
        {
            var parameters = new Core.GlobalSetting.Parameters.IGlobalParameter[]
            {
                new Core.GlobalSetting.Parameters.WireDataSeparator(),
            };

            using Transaction transaction = new(document);
            transaction.Start(StringTable.dM());

            foreach (var param in parameters)
            {
                param.Create(document);
            }

            transaction.Commit();
        }

        /// <summary>
        /// Compares the suffix after GetTagSuffix has replaced Text30 with Text9, so the stored
        /// text counts as a match when it equals Text49 after that replacement. On a match it
        /// writes Text9, the WireTagSuffix default, which needs an open transaction, and returns
        /// true so the caller can react.
        /// </summary>
        public static bool ClearLegacySuffix(Document document)
        {
            if (TagSettingAccess.GetTagSuffix(document).Equals(StringTable.Text49()))
            {
                new Core.GlobalSetting.Parameters.WireTagSuffix().Set(document, StringTable.Text9());
                return true;
            }
            return false;
        }

        #region Methods
        public static class LengthMultiplierAccess
        {
            /// <summary>
            /// Clamps the multiplier to the range 0.5 to 1.5 and writes any clamped value back to
            /// the document. A stored 2.0 becomes 1.5 and a stored 0.3 becomes 0.5, while 1.2 is
            /// returned with no write. A missing parameter reads as 1.0 and so never causes a
            /// write.
            /// </summary>
            public static double GetLengthMultiplier(Document document)
            {
                var wireLengthMultiply = new Core.GlobalSetting.Parameters.WireLengthMultiply();
                var result = wireLengthMultiply.Get(document);
                if (result < 0.5)
                {
                    result = 0.5;
                    wireLengthMultiply.Set(document, result);
                }
                if (result > 1.5)
                {
                    result = 1.5;
                    wireLengthMultiply.Set(document, result);
                }
                return result;
            }
        }

        /// <summary>
        /// Each getter builds a new parameter object and returns the stored text, or that class's
        /// table default when the document lacks the parameter; unlike TagSettingAccess, no
        /// replacement is applied.
        /// </summary>
        public static class WireColorAccess
        {
            public static string GetPhaseAColor(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireLengthColorFa().Get(document);
            }

            public static string GetPhaseBColor(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireLengthColorFb().Get(document);
            }

            public static string GetPhaseCColor(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireLengthColorFc().Get(document);
            }
            public static string GetNeutralColor(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireLengthColorN().Get(document);
            }

            public static string GetEarthColor(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireLengthColorT().Get(document);
            }

            public static string GetReturnColor(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireLengthColorR().Get(document);
            }

        }

        public static class TagSettingAccess
        {
            /// <summary>
            /// A negative length is returned as 0 but is not written back, so the stored value
            /// stays negative. For example, -0.5 returns 0 and 0.98 returns 0.98.
            /// </summary>
            public static double GetTagLength(Document document)
            {
                var result = new Core.GlobalSetting.Parameters.WireTagLength().Get(document);
                if (result <= 0) result = 0;
                return result;
            }

            /// <summary>
            /// The boolean flags are returned as stored, or as the class default when missing:
            /// false for return join, true for return circuit and for rotation.
            /// </summary>
            public static bool IsReturnJoin(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireTagReturnJoin().Get(document);
            }

            public static bool IsReturnCircuit(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireTagReturnCircuit().Get(document);
            }

            /// <summary>
            /// Every occurrence of table string Text30 in the stored suffix is replaced with Text9
            /// before returning; GetTagPrefix, GetTagDefault and GetDataSeparator apply the same
            /// replacement.
            /// </summary>
            public static string GetTagSuffix(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireTagSuffix().Get(document).Replace(StringTable.Text30(), StringTable.Text9());
            }

            public static string GetTagPrefix(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireTagPrefix().Get(document).Replace(StringTable.Text30(), StringTable.Text9());
            }

            public static string GetTagDefault(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireTagDefault().Get(document).Replace(StringTable.Text30(), StringTable.Text9());
            }

            public static bool IsTagRotation(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireTagRotation().Get(document);
            }
        }

        public static class DataSeparatorAccess
        {
            /// <summary>
            /// Returns the WireDataSeparator text after the Text30-to-Text9 replacement, so the
            /// value handed to callers can differ from the stored one.
            /// </summary>
            public static string GetDataSeparator(Document document)
            {
                return new Core.GlobalSetting.Parameters.WireDataSeparator().Get(document).Replace(StringTable.Text30(), StringTable.Text9());
            }
        }

        #endregion
    }
}
