using System.Collections.Generic;
using InstInterface.InstallerActions;
using System.Runtime.CompilerServices;



namespace InstInterface
{
    /// <summary>
    /// Ярлык
    /// </summary>
    public class ProductShortcut
    {
        /// <summary>
        /// Наименование
        /// </summary>
        private string m_Name;

        /// <summary>
        /// Путь до исполняемого файла
        /// </summary>
        private string m_TargetPath;

        /// <summary>
        /// Путь до иконки
        /// </summary>
        private string m_IconLocation;

        /// <summary>
        /// Путь для создания
        /// </summary>
        private ShortcutDestinationEnum m_Destination;

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_Name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_Name = value;
            }
        }

        /// <summary>
        /// Путь до исполняемого файла
        /// </summary>
        public string TargetPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_TargetPath;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_TargetPath = value;
            }

        }

        /// <summary>
        /// Путь до иконки
        /// </summary>
        public string IconLocation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_IconLocation;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_IconLocation = value;
            }
        }

        /// <summary>
        /// Путь для создания
        /// </summary>
        public ShortcutDestinationEnum Destination
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_Destination;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_Destination = value;
            }

        }

        /// <summary>
        /// Регистрация ярлыков
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateShortcuts(IProductInstallInstruction instruction, IProductInstallInstructionProcessor processor, List<ProductShortcut> shortcuts)
        {
            var action1 = new CreateShortcutsAction
            {
                Product = instruction,
                Processor = processor,
                ShortcutsForCreate = shortcuts
            };
            // This passes the FileList reference before action1 runs. Registration therefore
            // relies on action1 filling that same list rather than replacing it.
            var action2 = new RegisterFilesAction
            {
                Product = instruction,
                Processor = processor,
                FileList = action1.FileList
            };

            // When creation fails, registration is never tried, and only the creation is undone.
            if (!action1.Do())
            {
                action1.Undo();
            }
            else if (!action2.Do())
            {
                // Registration is undone before creation, so files are unregistered while they
                // still exist. A failure is not reported to the caller, because the method returns
                // nothing.
                action2.Undo();
                action1.Undo();
            }

        }
    }
}
