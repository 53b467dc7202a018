/*
 * Defines the abstract base for one installer step, which names itself, performs its work through
 * Do and reverses it through Undo. It also carries the processor and product it acts on, plus a
 * start and end percentage.
 */
namespace InstInterface.InstallerActions
{
    public abstract class InstallerAction
    {
        abstract public string Name { get; }
        abstract public bool Do();
        abstract public void Undo();

        private IProductInstallInstructionProcessor processor;
        public virtual IProductInstallInstructionProcessor Processor
        {
            get { return processor; }
            set { processor = value; }
        }

        private IProductInstallInstruction product;
        public virtual IProductInstallInstruction Product
        {
            get { return product; }
            set { product = value; }
        }

        /// <summary>
        /// Stored as given, with no check on the range or that the start is below the end.
        /// </summary>
        private int startPercent;
        public int StartPercent
        {
            get { return startPercent; }
            set { startPercent = value; }
        }

        private int endPercent;
        public int EndPercent
        {
            get { return endPercent; }
            set { endPercent = value; }
        }

        protected InstallerAction()
        {
        }
    }
}
