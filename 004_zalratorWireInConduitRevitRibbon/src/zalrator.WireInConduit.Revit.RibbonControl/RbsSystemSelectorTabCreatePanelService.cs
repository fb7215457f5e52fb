using Autodesk.Internal.Windows;
using Autodesk.Windows;
using System;
using System.Linq;
using System.Reflection;
using UIFramework;
using UIFrameworkServices;

namespace zalrator.WireInConduit.Revit.RibbonControl;


/// <summary>
/// Represents the type of rbs system panel.
/// </summary>
public enum RbsSystemPanelType
{
    /// <summary>
    /// Represents a mechanical system panel.
    /// </summary>
    MechanicalSystemPanel,

    /// <summary>
    /// Represents a circuit system panel.
    /// </summary>
    CircuitSystemPanel,

    /// <summary>
    /// Represents a pipe system panel.
    /// </summary>
    PipeSystemPanel,

    /// <summary>
    /// Represents a switch system panel.
    /// </summary>
    SwitchSystemPanel,
}


/// <summary>
/// A service for managing the creation and visibility of ribbon panels related to RbsSystem within a RibbonTab in Autodesk Revit.
/// </summary>
public class RbsSystemSelectorTabCreatePanelService : RibbonControlTabCreatePanelService
{
    private const string rbsSystemSelectorId = "RbsSystemSelector";
    private string RibbonTabId;

    /// <summary>
    /// Creates a new <see cref="RbsSystemSelectorTabCreatePanelService"/> instance, initializing necessary dependencies and event handlers.
    /// </summary>
    /// <param name="ribbonPanel"></param>
    /// <param name="rbsSystemPanel"></param>
    public RbsSystemSelectorTabCreatePanelService(Autodesk.Revit.UI.RibbonPanel ribbonPanel, RbsSystemPanelType rbsSystemPanel = RbsSystemPanelType.CircuitSystemPanel) : base(ribbonPanel)
    {
        // Only a tab whose "RbsSystemSelector" item is an RbsSystemSelector with StrRbsSystemPanel
        // equal to the enum name gets the panel; for example, CircuitSystemPanel matches the
        // string "CircuitSystemPanel".
        SetIsRibbonTabHasRibbonItemId<RbsSystemSelector>(rbsSystemSelectorId, selector => selector.StrRbsSystemPanel == rbsSystemPanel.ToString());
        this.AddedRibbonPanel = OnAddedRibbonPanel;

        // ItemExecuted is a static event, so this instance stays reachable until Dispose
        // unsubscribes it.
        ComponentManager.ItemExecuted += OnItemExecuted;
    }


    /// <summary>
    /// Releases resources and removes event handlers associated with this service instance.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ComponentManager.ItemExecuted -= OnItemExecuted;

        // The selector is only recorded once CurrentChanged has fired; before that there is no
        // tracked subscription to remove.
        if (RbsSystemSelectorLast is not null)
            RbsSystemSelectorLast.CurrentChanged -= RbsSystemSelector_CurrentChanged;
    }

    private void OnItemExecuted(object sender, RibbonItemExecutedEventArgs e)
    {
        if (e.Item is null)
            return;

        // ItemExecuted fires for items anywhere in the ribbon, so only an item found in this
        // panel, compared by reference, switches tabs.
        var canHandleItem = GetRibbonPanel().FindItem(e.Item?.Id, true) == e.Item;
        if (canHandleItem)
        {
            // RibbonTabId is recorded in OnAddedRibbonPanel; if the tab is not found, the active
            // tab is left unchanged.
            var ribbonTab = RevitRibbonControl.RibbonControl.FindTab(RibbonTabId);
            if (ribbonTab is not null)
            {
                RevitRibbonControl.RibbonControl.ActiveTab = ribbonTab;
            }
        }

    }

    private void OnAddedRibbonPanel(RibbonTab ribbonTab)
    {
        RibbonTabId = ribbonTab.Id;
        if (ribbonTab.FindItem(rbsSystemSelectorId) is RbsSystemSelector rbsSystemSelector)
        {

            var currentItem = rbsSystemSelector.Current as RibbonItem;

            // Removing before adding keeps a single subscription when the panel is added to the
            // same selector again.
            rbsSystemSelector.CurrentChanged -= RbsSystemSelector_CurrentChanged;
            rbsSystemSelector.CurrentChanged += RbsSystemSelector_CurrentChanged;

            // The id is taken from the selector's current item, or null when nothing is selected.
            SetId(currentItem?.Id);
        }
    }

    /// <summary>
    /// Event triggered when the circuit ID has been updated within the Rbs System panel.
    /// </summary>
    public event Action<string> UpdatedCircuitId;

    private void SetId(string id)
    {
        // UpdatedCircuitId is raised only on a real change, so repeated ids do not raise it.
        // Subscriber exceptions are written to the console and not rethrown.
        if (Id == id)
            return;
        Id = id;
        try { UpdatedCircuitId?.Invoke(Id); }
        catch (Exception e) { Console.WriteLine(e); }

    }

    private string Id;

    /// <summary>
    /// Retrieves the current circuit ID from the Rbs System Panel.
    /// </summary>
    public string CircuitId => Id;


    private RbsSystemSelector RbsSystemSelectorLast;
    private void RbsSystemSelector_CurrentChanged(object sender, RibbonPropertyChangedEventArgs e)
    {
        var rbsSystemSelector = sender as RbsSystemSelector;
        RbsSystemSelectorLast = rbsSystemSelector;

        var revitTab = RevitRibbonControl.RibbonControl.ActiveTab;
        // While the active tab lacks this selector, the handler detaches itself;
        // OnAddedRibbonPanel attaches it again when the panel is next added.
        if (revitTab?.FindItem(rbsSystemSelector.Id) is null)
        {
            rbsSystemSelector.CurrentChanged -= RbsSystemSelector_CurrentChanged;
            return;
        }

        var contains = rbsSystemSelector.Items.Count >= 1;
        // A null OldValue with items present restores the selection to the last known Id, if a
        // button with that id is still listed.
        if (e.OldValue is null && contains)
        {
            var First = rbsSystemSelector.Items.OfType<RibbonButton>().FirstOrDefault(button => button.Id == Id);
            if (First is not null)
            {
                rbsSystemSelector.Current = First;
                UpdateCircuitUI(rbsSystemSelector);
            }
        }

        if (e.NewValue is RibbonItem notNullValue)
        {
            // A change from one item to another only records the new id and does not update the
            // dialog-bar combo.
            if (e.OldValue is not null)
            {
                SetId(notNullValue?.Id);
                return;
            }
        }

        // Otherwise the id comes from Current and is pushed to the dialog bar, subject to the
        // one-shot flag.
        if (rbsSystemSelector.Current is RibbonButton ribbonItem)
        {
            SetId(ribbonItem.Id);
            UpdateCircuitUI(rbsSystemSelector);
        }
    }

    /// <summary>
    /// One-shot flag. Scope sets it, and the next UpdateCircuitUI clears it before syncing, so each
    /// Scope allows at most one dialog-bar update.
    /// </summary>
    private bool EnableUpdateCircuitUI { get; set; } = false;

    private void UpdateCircuitUI(RbsSystemSelector rbsSystemSelector)
    {
        try
        {
            if (EnableUpdateCircuitUI)
            {
                EnableUpdateCircuitUI = false;
                SetDialogBarComboElementId(rbsSystemSelector.StrRbsSystemPanel, Id);
            }
        }
        catch (Exception e) { Console.WriteLine(e); }
    }



    private static void SetDialogBarComboElementId(string rbsSystemPanel, string id)
    {
        // The id must parse as a decimal long, for example "123456" becomes 123456. A null or
        // non-numeric id throws, and UpdateCircuitUI catches it after the flag is already cleared.
        RbsSystemSelectorService.getOrCreateService(rbsSystemPanel).setSelectedItemId(long.Parse(id));
    }

    /// <summary>
    /// Disposable class to update circuit UI.
    /// </summary>
    internal class UpdateCircuitUIDisposable : IDisposable
    {
        private readonly RbsSystemSelectorTabCreatePanelService service;

        /// <summary>
        /// Creates a new <see cref="UpdateCircuitUIDisposable"/> instance and activates UI updates.
        /// </summary>
        /// <param name="service"></param>
        public UpdateCircuitUIDisposable(RbsSystemSelectorTabCreatePanelService service)
        {
            this.service = service;
            // The flag is set on construction and Dispose leaves it alone; each read of Scope sets
            // it again.
            this.service.EnableUpdateCircuitUI = true;
        }

        /// <summary>
        /// Does nothing; the update flag is cleared when the circuit UI is updated.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>
    /// Provides a scoped mechanism for updating circuit UI elements within the RbsSystemSelector. 
    /// </summary>
    public IDisposable Scope => new UpdateCircuitUIDisposable(this);


    internal static class InvokeMethodUtil
    {
        /// <summary>
        /// Invoca um método de uma classe carregada, sem precisar da referência direta de compilação.
        /// </summary>
        /// <param name="assemblyName">Nome simples do assembly (ex: "MinhaDLL")</param>
        /// <param name="className">Nome da classe (sem namespace)</param>
        /// <param name="methodName">Nome do método a ser chamado</param>
        /// <param name="parameters">Parâmetros da chamada</param>
        /// <returns>Resultado da chamada, se houver</returns>
        public static object Invoke(string assemblyName, string className, string methodName, params object[] parameters)
        {
            // Busca o assembly já carregado na AppDomain
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == assemblyName);
            // Only assemblies already loaded in the AppDomain are searched, and the first one with
            // a matching simple name wins.
            if (assembly == null)
                throw new ArgumentException($"Assembly '{assemblyName}' not found.");

            // Busca o tipo
            var type = assembly.GetTypes().FirstOrDefault(t => t.Name == className);
            // The match is on the type name without namespace, so the first type returned by
            // GetTypes with that name is used.
            if (type == null)
                throw new ArgumentException($"Class '{className}' not found in assembly '{assemblyName}'.");

            // Chama o método
            return Invoke(type, methodName, parameters);
        }

        /// <summary>
        /// Chama o método pelo objeto.
        /// </summary>
        public static object Invoke(object instance, string methodName, params object[] parameters)
        {
            var type = instance?.GetType();
            // Passing a Type selects static methods on that type; any other object selects
            // instance methods on its runtime type.
            if (instance is Type)
            {
                type = instance as Type;
                instance = null;
            }

            // Only public methods are considered. They are filtered by static or instance, exact
            // parameter count and argument assignability, and the first match wins. Optional
            // parameters are not filled in.
            var method = type.GetMethods()
                .Where(m => m.Name == methodName && m.IsStatic == (instance == null) && m.GetParameters().Length == parameters.Length)
                .FirstOrDefault(m =>
                {
                    var paramTypes = m.GetParameters();

                    // Verifica parametro por parametro
                    for (int i = 0; i < paramTypes.Length; i++)
                    {
                        // A null argument matches reference types and Nullable<T> parameters only.
                        if (parameters[i] == null)
                        {
                            // Só é compatível se o tipo do parâmetro aceitar null
                            if (paramTypes[i].ParameterType.IsValueType && Nullable.GetUnderlyingType(paramTypes[i].ParameterType) == null)
                                return false; // Value types normais não aceitam null
                        }
                        else
                        {
                            // IsAssignableFrom does no numeric widening, so a boxed int does not
                            // match a long parameter.
                            if (!paramTypes[i].ParameterType.IsAssignableFrom(parameters[i].GetType()))
                                return false;
                        }
                    }
                    return true;
                });

            if (method == null)
                throw new ArgumentException($"Method '{methodName}' not found in class '{type.FullName}'.");

            // Exceptions thrown by the target arrive wrapped in TargetInvocationException.
            return method.Invoke(instance, parameters);
        }
    }
}
