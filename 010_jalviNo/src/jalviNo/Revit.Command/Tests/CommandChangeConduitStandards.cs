/*
 * Test command that gives each conduit type carrying a standard parameter a random conduit
 * standard different from its current one, all inside one transaction. The candidate standard ids
 * are collected once and reshuffled before each type. The first id that differs from the current
 * value is written back.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using jalviNo.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace jalviNo.Revit.Command.Tests
{
    [Transaction(TransactionMode.Manual)]
    public class CommandChangeConduitStandards : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;

            var conduitSizeService = new ConduitSizeService();

            IEnumerable<ConduitType> conduitTypes = conduitSizeService.SelectConduitTypes(document);
            List<ElementId> conduitStandards = conduitSizeService.SelectConduitStandards(document).ToElementIds().ToList();

            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(nameof(CommandChangeConduitStandards));

                foreach (var conduit in conduitTypes)
                {
                    // The shared list is shuffled in place before every type, so each type's pick
                    // is independent of the previous ones.
                    Shuffle(conduitStandards);

                    var parameter = conduit.get_Parameter(BuiltInParameter.CONDUIT_STANDARD_PARAM);
                    if (parameter != null)
                    {
                        var current = parameter.AsElementId();
                        // When the only standard is the current one, or there are none,
                        // FirstOrDefault yields null and the parameter is left unchanged.
                        var select = conduitStandards.FirstOrDefault(e => (e != current));
                        if (select != null)
                        {
                            parameter.Set(select);
                        }
                    }
                }

                transaction.Commit();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// A single static generator is kept so that repeated shuffles draw from one random
        /// sequence instead of reseeding.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// Fisher–Yates shuffle: n walks down from Count-1 to 1, and each position n is swapped
        /// with a random index from 0 to n. For three items n takes 2 and then 1. Lists with zero
        /// or one item are returned unchanged.
        /// </summary>
        public static void Shuffle<T>(IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
