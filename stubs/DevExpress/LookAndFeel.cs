// Windows Forms stand-in for the DevExpress controls: look-and-feel and skin registration
// (DevExpress.LookAndFeel, DevExpress.Skins, DevExpress.UserSkins). Settings are kept; skins are not drawn.
using System;
using System.ComponentModel;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        private static readonly UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel();

        private string skinName = "";
        private LookAndFeelStyle style = LookAndFeelStyle.Skin;
        private bool useDefaultLookAndFeel = true;

        internal static UserLookAndFeel Default { get { return defaultLookAndFeel; } }

        public string SkinName { get { return useDefaultLookAndFeel && this != defaultLookAndFeel ? defaultLookAndFeel.SkinName : skinName; } set { skinName = value ?? ""; } }

        public LookAndFeelStyle Style { get { return useDefaultLookAndFeel && this != defaultLookAndFeel ? defaultLookAndFeel.Style : style; } set { style = value; } }

        public bool UseDefaultLookAndFeel { get { return useDefaultLookAndFeel; } set { useDefaultLookAndFeel = value; } }

        public void SetUltraFlatStyle()
        {
            style = LookAndFeelStyle.UltraFlat;
            useDefaultLookAndFeel = false;
        }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
    }
}

namespace DevExpress.Skins
{
    public static class SkinManager
    {
        private static bool formSkinsEnabled;

        internal static bool FormSkinsEnabled { get { return formSkinsEnabled; } }

        public static void EnableFormSkins()
        {
            formSkinsEnabled = true;
        }
    }
}

namespace DevExpress.Skins.XtraForm
{
    internal static class Namespace { }
}

namespace DevExpress.UserSkins
{
    public static class OfficeSkins
    {
        private static bool registered;

        internal static bool Registered { get { return registered; } }

        /// <summary>
        /// This only sets a flag, whereas DevExpress's OfficeSkins.Register adds the Office skins
        /// to the skin manager so they can be picked by name.
        /// </summary>
        public static void Register()
        {
            registered = true;
        }
    }
}
