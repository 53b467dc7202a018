/*
 * Enumerations of the installer interface: the state of a product's install instruction, the kind
 * of product, and where a shortcut is placed.
 */
namespace InstInterface
{
    public enum ProductInstructionStatusEnum
    {
        Install,
        Uninstall,
        Update,
        Pending,
        Changed,
        Unchanged,
        Ready,
        Broken,
        NotInstalled,
        Refresh,
        Disabled
    }

    public enum ProductTypeEnum
    {
        Full,
        Trial,
        Service,
        IsNET4Requirement
    }

    public enum ShortcutDestinationEnum
    {
        Desktop,
        ProgramsMenu,
        EnclosingFolder
    }
}
