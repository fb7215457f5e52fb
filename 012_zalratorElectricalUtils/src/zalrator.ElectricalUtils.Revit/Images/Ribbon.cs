namespace zalrator.ElectricalUtils.Revit.Images
{
    /// <summary>
    /// The ribbon images (resource paths, light theme, 32 px).
    /// </summary>
    public static class Ribbon
    {
        public static string Power => RibbonThemed.Icon("system_electrical_circuit_power_create", 32);
        public static string Telephone => RibbonThemed.Icon("system_electrical_circuit_telephone_create", 32);
        public static string Data => RibbonThemed.Icon("system_electrical_circuit_data_create", 32);
        public static string Communication => RibbonThemed.Icon("system_electrical_circuit_communication_create", 32);
        public static string Control => RibbonThemed.Icon("system_electrical_circuit_control_create", 32);
        public static string Alarm => RibbonThemed.Icon("system_electrical_circuit_fire_alarm_create", 32);
        public static string Nurse => RibbonThemed.Icon("system_electrical_circuit_nurse_call_create", 32);
        public static string Security => RibbonThemed.Icon("system_electrical_circuit_security_create", 32);
        public static string Switch => RibbonThemed.Icon("system_switch_create", 32);
        public static string RemoveElement => RibbonThemed.Icon("device_or_element_remove", 32);
        public static string CircuitEdit => RibbonThemed.Icon("circuit_edit", 32);
    }

    public static class RibbonThemed
    {
        /// <summary>
        /// The resource path of an icon by name, size (16 or 32) and theme.
        /// </summary>
        public static string Icon(string name, int size, bool dark = false)
        {
            return $"Resources/{(dark ? "dark" : "light")}/{name}_{size}.png";
        }
    }
}
