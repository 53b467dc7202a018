/*
 * Runs one product's install, refresh, update or uninstall as an ordered list of installer
 * actions, with subclasses supplying the product description, the action lists, shortcuts,
 * requirements and what runs afterwards. DoActions first fills the list through InitActions
 * according to Status, then runs each action in turn against InstructionProcessor. That processor
 * must be assigned beforehand, because paths, progress and error reports all go through it. The
 * actionNumber field is shared between DoActions and RollbackActions, so a rollback starts at the
 * action where the run stopped. Once every action succeeds, an uninstall deletes folders directly
 * while the other modes run PostActions on a separate thread, and both then report completion to
 * the processor.
 */
namespace InstInterface {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using InstInterface.InstallerActions;
	using InstInterface.Requirements;

	public abstract class ProductInstallInstructionBase : IProductInstallInstruction, IComparable
	{
		public abstract ProductDescription ProductDescription
		{
			get;
		}

		public abstract string ProductAppDataPath
		{
			get;
		}

		/// <summary>
		/// Index of the action DoActions is running; a failed run leaves it on the failing action
		/// so RollbackActions knows where to start undoing.
		/// </summary>
		protected int actionNumber = 0;
		
		protected int percens = 0;

		protected List<InstallerAction> actions = new List<InstallerAction>();
		protected List<ProductShortcut> shortcuts = new List<ProductShortcut>();
		protected List<ILicense> licenses = new List<ILicense>();

		/// <summary>
		/// Free-form string settings keyed by name; values may be null, and a missing key reads
		/// back as null through GetCustomParam.
		/// </summary>
		protected Dictionary<string, string> customParams = new Dictionary<string, string>();
		
		private IProductInstallInstructionProcessor _processor = null;

		public IProductInstallInstructionProcessor InstructionProcessor
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _processor; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _processor = value; }
		}
		
		public List<ILicense> Licenses
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return licenses; }
		}

		private bool _uninstallIsDeleteFromProgramFiles = false;
		public bool UninstallIsDeleteFromProgramFiles
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _uninstallIsDeleteFromProgramFiles; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _uninstallIsDeleteFromProgramFiles = value; }
		}

		private bool _uninstallIsDeleteFromAppData = false;
		public bool UninstallIsDeleteFromAppData
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _uninstallIsDeleteFromAppData; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _uninstallIsDeleteFromAppData = value; }
		}

		public string InstallProductPath
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{
				ProductDescription product = this.ProductDescription;
				// Builds InstallPath\Locale\Name\Version, for example "C:\Apps" with locale "es",
				// name "Tool" and version "2.0" gives "C:\Apps\es\Tool\2.0"; throws if
				// InstructionProcessor has not been set.
				return string.Format("{0}\\{1}\\{2}\\{3}", InstructionProcessor.InstallPath, product.Locale, product.Name, product.Version);
			}
		}

		/// <summary>
		/// A demo that comes with a licence needs the licence page before its files are installed.
		/// </summary>
		public bool NeedLicense
		{
			get { return GetCustomParam("IsDemoWithLicense") == "true"; }
		}

		public List<ProductShortcut> ProductShortcuts
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return shortcuts; }
		}
		
		private ProductDescription updatedProduct;
		
		public ProductDescription UpdatedProduct
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return updatedProduct; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { updatedProduct = value; }
		}

		private bool _importOldSettings = false;

		public bool ImportOldSettings
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _importOldSettings; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _importOldSettings = value; }
		}

		// los productos que inician instalacion b asandose en version anterior
		private bool _onlyUpdateOldVersion = false;
		
		public bool OnlyUpdateOldVersion
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _onlyUpdateOldVersion; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _onlyUpdateOldVersion = value; }
		}

		private ProductInstructionStatusEnum _status = ProductInstructionStatusEnum.Install;
		
		public ProductInstructionStatusEnum Status
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _status; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { _status = value; }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddCustomParam(string name, string value)
		{
			// Null or empty names are ignored silently, so such a parameter can never be read
			// back.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			// A repeated name overwrites the earlier value instead of throwing as Dictionary.Add
			// would.
			if (customParams.ContainsKey(name))
			{
				customParams[name] = value;
				return;
			}
			
			customParams.Add(name, value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetCustomParam(string name)
		{
			// Returns null for unknown or empty names, which makes checks such as NeedLicense come
			// out false when the parameter was never added.
			if (string.IsNullOrEmpty(name) || !customParams.ContainsKey(name))
			{
				return null;
			}

			return customParams[name];
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void DoCustomOperations()
		{
		}

		/// <summary>
		/// Decodes base64 text into a standalone Bitmap; Convert.FromBase64String throws
		/// FormatException on malformed text and ArgumentNullException on null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Image Base64ToImage(string base64String)
		{
			// convertir a bytes
			byte[] imageBytes;

			imageBytes = Convert.FromBase64String(base64String);

			var ms = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length);
			try
			{
				// Convert byte[] to Image
				ms.Write(imageBytes, 0, imageBytes.Length);
				// The image is copied, because one read from a stream needs that stream for its
				// lifetime and the stream is disposed below.
				using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms, true))
				{
					return new Bitmap(image);
				}
			}
			finally
			{
				if (ms != null)
				{
					ms.Dispose();
				}
			}
		}
		
		// Inicializa distintos valores para instalar, desinstalar y actualizar productos.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual void InitActions()
		{
			// Only the action list is reset here; it is rebuilt from scratch on each call
			// according to the current Status.
			actions.Clear();

			switch (this.Status)
			{
				// Install and Refresh share the same action list and both register the product
				// shortcuts.
				case ProductInstructionStatusEnum.Install:
				case ProductInstructionStatusEnum.Refresh:
					actions.AddRange(this.InstallActions());

					shortcuts.AddRange(GetShortcuts());
					break;
				case ProductInstructionStatusEnum.Uninstall:
					actions.AddRange(this.UninstallActions());
					break;
				case ProductInstructionStatusEnum.Update:
					// actualizar producto
					if (UpdatedProduct.OldInstallStyle == true)
					{
						this.InstructionProcessor.InstallPath = this.UpdatedProduct.InstallDir.Replace(string.Format("{0}", this.UpdatedProduct.Name), string.Empty);
					}
					else
					{
						// New-style folders end in Locale\Name\Version, so the last three segments
						// are dropped: "C:\Apps\es\Tool\2.0" gives "C:\Apps". With fewer than
						// three segments the negative count makes string.Join throw.
						string[] segments = UpdatedProduct.InstallDir.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);

						this.InstructionProcessor.InstallPath = string.Join("\\", segments, 0, segments.Length - 3);
					}

					// InstallPath must be set before UpdateActions is built, since the actions and
					// InstallProductPath read it through the processor.
					actions.AddRange(this.UpdateActions());

					shortcuts.AddRange(GetShortcuts());
					break;

				default:
					break;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void DoActions()
		{
			// Progress starts at 0 before any action is built or run.
			this.InstructionProcessor.ReportProgress("Lista de productos actualizada.", 0, true);

			InitActions();

			bool finished = false;

			for (actionNumber = 0; actionNumber < actions.Count; actionNumber++)
			{
				// Each action gets the processor and this instruction before it runs; its
				// EndPercent is the next action's StartPercent, or 100 for the last, so starts of
				// 0, 40 and 70 give ends of 40, 70 and 100.
				actions[actionNumber].Processor = this.InstructionProcessor;
				actions[actionNumber].Product = this;

				// calcular porcentajes
				actions[actionNumber].EndPercent = (actionNumber < actions.Count - 1) ? actions[actionNumber + 1].StartPercent : 100;

				// A false result or an exception both report an error and return at once, skipping
				// post-processing and InstallProcessDone, and actionNumber stays on the failing
				// action.
				try
				{
					Logger.Write(string.Format("Ejecutando {0}", actions[actionNumber].Name));

					finished = actions[actionNumber].Do();

					Logger.Write(string.Concat("Ejecucion de ", actions[actionNumber].Name, "ultima ejecucion resultado: ", finished));

					if (finished == false)
					{
						// The abort flag decides whether the failure is reported as a user cancel
						// or as a failure of the named action.
						if (this.InstructionProcessor.IsAbortedByUser == true)
						{
							this.InstructionProcessor.InstallProcessError("Operacion cancelada por el usuario.");
						}
						else
						{
							this.InstructionProcessor.InstallProcessError(string.Format("No se pudo ejecutar {0}.", actions[actionNumber].Name));
						}
						return;
					}
				}
				catch (Exception e)
				{
					this.InstructionProcessor.InstallProcessError("Hubo un error al tratar de instalar el producto: " + e.Message);
					return;
				}
			}

			// Uninstall cleanup runs synchronously on this thread; only install, refresh and
			// update use the timed PostActions thread.
			if (this.Status == ProductInstructionStatusEnum.Uninstall)
			{
				UninstallPostActions();
			}
			else
			{
				this.InstructionProcessor.ReportProgress("Post processing. Configuracion de producto", 100, true);

				try
				{
					// acciones aplicadas despues de instalar/actualizar el producto
					System.Threading.Thread postActionsThread = new System.Threading.Thread(PostActions);

					// PostActions is the virtual hook, so overrides run on this new thread, not on
					// the caller's.
					postActionsThread.Start();

					int polls = 0;

					// Polls once a second while the thread is alive, sleeping or waiting included, and
					// gives up after about 61 polls, so post-processing is limited to roughly a
					// minute. Any further wait shows up directly as installer delay.
					while (postActionsThread.IsAlive)
					{
						System.Threading.Thread.Sleep(1000);

						polls++;

						if (polls > 60)
						{
							postActionsThread.Abort();

							this.InstructionProcessor.ReportProgress("Post processing cancelado por tiempo de espera.", 100, true);
							break;
						}
					}
				}
				catch (Exception e)
				{
					this.InstructionProcessor.ReportProgress("Hubo un error al tratar de ejecutar post actions del producto." + e.Message,
						100,
						true);
				}

				// Esto pone el 100% de el progreso
				this.InstructionProcessor.ReportProgress("Postprocesado terminado", 100, true);
			}

			// Both the uninstall and the install paths reach this point and report success after a
			// one-second pause.
			this.InstructionProcessor.ReportProgress("Proceso terminado.", 100, true);
			System.Threading.Thread.Sleep(1000);
			this.InstructionProcessor.InstallProcessDone(true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void RollbackActions()
		{
			// Undoes from actionNumber down to index 0, so after a failure in DoActions the
			// failing action is undone first, followed by the earlier ones in reverse order.
			for (int i = actionNumber; i >= 0; i--)
			{

				try
				{
					Logger.Write("Rollback de " + actions[i].Name);
					actions[i].Undo();
				}
				catch (Exception e)
				{
					// An Undo that throws is logged as a warning and the loop continues with the
					// remaining actions.
					Logger.Write("Hubo un error durante rollback de install action: " + e, Logger.MessageStatus.Warning);
				}
			}

			this.InstructionProcessor.ReportProgress("Rollback terminado.", 0, true);
			
			System.Threading.Thread.Sleep(1000);

			// Completion is reported as unsuccessful after a rollback, whatever the individual
			// Undo calls returned.
			this.InstructionProcessor.InstallProcessDone(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void PostActions()
		{ }
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UninstallPostActions()
		{
			Logger.Write("UninstallIsDeleteFromProgramFiles = " + UninstallIsDeleteFromProgramFiles);

			if (UninstallIsDeleteFromProgramFiles)
			{
				try
				{
					// Uses ChosenPath rather than InstallPath, with the same Locale\Name\Version
					// layout, and deletes the whole folder recursively.
					var installpath = string.Format("{0}\\{1}\\{2}\\{3}", this.InstructionProcessor.ChosenPath, ProductDescription.Locale, ProductDescription.Name, ProductDescription.Version);

					System.IO.Directory.Delete(installpath, true);
					
					Logger.Write("postActions done.");
				}
				catch (Exception e)
				{
					// A failed delete is logged as a warning and does not stop the AppData cleanup
					// below.
					Logger.Write("Ha ocurrido un error al ejecutar postActions en el desinstalador." + e, Logger.MessageStatus.Warning);
				}
			}

			Logger.Write("UninstallIsDeleteFromAppData = " + UninstallIsDeleteFromAppData);

			if (UninstallIsDeleteFromAppData == false)
			{
				return;
			}
			
			try
			{
				Logger.Write("Eliminando contenido de AppData \\\\" + ProductAppDataPath);
				
				var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				
				// With an empty ProductAppDataPath, Path.Combine would return the AppData root
				// itself, so nothing is deleted in that case.
				if (!string.IsNullOrEmpty(ProductAppDataPath))
				{
					var fullPath = System.IO.Path.Combine(appDataPath, ProductAppDataPath);
					
					System.IO.Directory.Delete(fullPath, true);

					Logger.Write("Eliminacion completa");
				}
			}
			catch (Exception e)
			{
				Logger.Write("Ha ocurrido un error al ejecutar postActions en el desinstalador en AppData" + e, Logger.MessageStatus.Warning);
			}
		}

		public abstract List<ProductRequirement> GetRequirements();

		protected abstract List<InstallerAction> InstallActions();

		protected abstract List<InstallerAction> UninstallActions();

		protected abstract List<InstallerAction> UpdateActions();
		
		protected abstract List<ProductShortcut> GetShortcuts();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int CompareTo(object obj)
		{
			// Orders instructions by ProductDescription.TypeID; a null or non-instruction argument
			// returns -1, placing this instance before it.
			IProductInstallInstruction inst = obj as IProductInstallInstruction;

			if (inst == null)
				return -1;

			return this.ProductDescription.TypeID.CompareTo(inst.ProductDescription.TypeID);
		}

		// Obtiene lo que va a ajecutar el proceso cuando termina la instalacion del producto
		public abstract RunAfterProcessDesc GetRunAfterProcess();

	}
}
