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
            var createAction = new CreateShortcutsAction
            {
                Product = instruction,
                Processor = processor,
                ShortcutsForCreate = shortcuts
            };
            // This passes the FileList reference before createAction runs. Registration therefore
            // relies on createAction filling that same list rather than replacing it.
            var registerAction = new RegisterFilesAction
            {
                Product = instruction,
                Processor = processor,
                FileList = createAction.FileList
            };

            // When creation fails, registration is never tried, and only the creation is undone.
            if (!createAction.Do())
            {
                createAction.Undo();
            }
            else if (!registerAction.Do())
            {
                // Registration is undone before creation, so files are unregistered while they
                // still exist. A failure is not reported to the caller, because the method returns
                // nothing.
                registerAction.Undo();
                createAction.Undo();
            }

        }
    }
}
