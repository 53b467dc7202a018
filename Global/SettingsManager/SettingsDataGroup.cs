using DevExpress.XtraEditors;

namespace Global.SettingsManager
{
    /// <summary>
    /// соответствие полей класса SettingsDataGroup
    /// </summary>
    public class SettingsDataGroup
    {
        /// <summary>
        /// Имя группы настроек
        /// </summary>
        public string GroupName { get; protected set; }

        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="groupName">имя группы настроек</param>
        public SettingsDataGroup(string groupName)
        {
            // Binds reads and writes to one settings group so callers pass only the subgroup and
            // name.
            GroupName = groupName;
        }

        /// <summary>
        /// Прочитать настройки
        /// </summary>
        /// <typeparam name="T">тип настроек</typeparam>
        /// <param name="subGroupName">Имя подгруппы настроек</param>
        /// <param name="settingsName">Имя настройки</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <returns>Значение настройки</returns>
        public T ReadSettings<T>(string subGroupName, string settingsName, object defaultValue)
        {
            // The default is an object, not a T. What happens when the types differ is decided by
            // ReadSetting.
            return GlobalSettings.Settings.ReadSetting<T>(GroupName, subGroupName, settingsName,  defaultValue);
        }

        /// <summary>
        /// Записать настройки
        /// </summary>
        /// <param name="subGroupName">Имя подгруппы настроек</param>
        /// <param name="settingsName">Имя настройки для записи</param>
        /// <param name="val">Значение настройки для записи</param>
        public void WriteSettings(string subGroupName, string settingsName, object val)
        {
            // Every write saves the settings at once, so writing many values in a loop saves each
            // time.
            GlobalSettings.Settings.WriteSetting(GroupName, subGroupName, settingsName, val);
            GlobalSettings.Save();
        }

        public void Bind<T>(BaseEdit control, string subGroup, string name, object defaultValue = null)
        {
            // Binding goes through the global settings, so the control reads and writes this group
            // and subgroup.
            GlobalSettings.Settings.Bind<T>(control, GroupName, subGroup, name, defaultValue);
        }
    }

    /// <summary>
    /// соответствие полей класса SettingsDataSubGroup
    /// </summary>
    public class SettingsDataSubGroup
    {
        /// <summary>
        /// Имя группы настроек
        /// </summary>
        public string GroupName { get; protected set; }

        /// <summary>
        /// Имя подгруппы настроек
        /// </summary>
        public string SubGroupName { get; protected set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="groupName">Имя группы</param>
        /// <param name="subGroupName">Имя подгруппы</param>
        public SettingsDataSubGroup(string groupName, string subGroupName)
        {
            // Fixes both the group and the subgroup, so callers give only the setting name.
            GroupName = groupName;
            SubGroupName = subGroupName;
        }

        /// <summary>
        /// Прочитать настройки
        /// </summary>
        /// <typeparam name="T">тип настроек</typeparam>
        /// <param name="settingsName">Имя настройки</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <returns>Значение настроек</returns>
        public T ReadSettings<T>(string settingsName, object defaultValue)
        {
            return GlobalSettings.Settings.ReadSetting<T>(GroupName, SubGroupName, settingsName, defaultValue);
        }

        /// <summary>
        /// Записать настройки
        /// </summary>
        /// <param name="settingsName">Имя настройки</param>
        /// <param name="val">Значение</param>
        public void WriteSettings(string settingsName, object val)
        {
            // As with SettingsDataGroup, each write saves right away.
            GlobalSettings.Settings.WriteSetting(GroupName, SubGroupName, settingsName, val);
            GlobalSettings.Save();
        }

        public void Bind<T>(BaseEdit control, string name, object defaultValue = null)
        {
            // The binding uses the fixed group and subgroup with the given name.
            GlobalSettings.Settings.Bind<T>(control, GroupName, SubGroupName, name, defaultValue);
        }
    }
}
