/*
 * Describes one product's installer to the ProductInstallInstructionBase framework: metadata,
 * prerequisite checks, shortcuts, the run-after-install option, and ordered action lists for
 * install, uninstall and update. Each action carries a StartPercent, and each list is built in
 * ascending percent order. UpdateActions reuses the other two lists and compresses them into the
 * lower and upper halves of the range. UpdatedProduct and ImportOldSettings decide which copy
 * actions are built. The private helpers read or write a modules XML file under the roaming
 * application data folder, log through Logger, and branch on a comparison of two string literals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Xml;
using DotNet4Replacement;
using ICSharpCode.SharpZipLib.Zip;
using InstInterface;
using InstInterface.InstallerActions;
using InstInterface.Requirements;

namespace Instructions
{
	[ComVisible(true)]
	public class Instructions : ProductInstallInstructionBase
	{
		/// <summary>
		/// Sets the custom parameter IsDemoWithLicense to the string "true" and turns on
		/// OnlyUpdateOldVersion whenever an instance is created.
		/// </summary>
		public Instructions()
		{
			AddCustomParam("IsDemoWithLicense", "true");
			OnlyUpdateOldVersion = true;
		}

		public override ProductDescription ProductDescription
		{
			// Each read builds a fresh ProductDescription and decodes the icon again, so callers
			// such as GetShortcuts, which read it several times, get separate instances with equal
			// values.
			get
			{
				// Every "GallaNo Demo".StartsWith("GallaNo MCS") test in this class compares
				// two literals, so it is always false here and the GallaNo.exe branches always
				// apply. Changing Name below does not change those branches.
				ProductDescription productDescription = new ProductDescription
				{
					Manufacturer = "CyneRex",
					Name = "GallaNo Demo",
					TypeID = "b25f21f0-5270-414c-aa1a-2d768ad7d572",
					BuildDate = new DateTime(2017, 1, 27),
					Version = "2.6.2.0",
					Locale = "RU",
					ProductType = ProductTypeEnum.Full,
					UninstallIconName = "GallaNo Demo".StartsWith("GallaNo MCS") ? "\\Progs\\GallaNoMCS.exe" : "\\Progs\\GallaNo.exe",
					HelpLink = "http://vendor.example/RU/products/main/".ToLowerInvariant(),
					URLInfoAbout = "http://vendor.example/RU/products/main/".ToLowerInvariant(),
					URLUpdateInfo = "http://vendor.example/RU/products/main/".ToLowerInvariant()
				};
				// Any failure while decoding the image is swallowed, and the description is
				// returned with Icon left unset.
				try
				{
					productDescription.Icon = base.Base64ToImage("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAIGNIUk0AAHolAACAgwAA+f8AAIDpAAB1MAAA6mAAADqYAAAXb5JfxUYAAAAJcEhZcwAACxIAAAsSAdLdfvwAAAPtSURBVDhPTZNvSBtnHIB/d2d6iYl3GuOyuNR6NfGS06rzzNR2UI26rBv9Q1tZCxvtKIyhbFiUfRCKZWMwUVZZmTCZJYoRNY0Gk2DUUoyRNlo7VsfEdqtLYqoxtUnqXGNidLu4fdgLD++3h+d9+f1gdXUVVrxeCIfD4Gw6i862N0COVIzOttXtfVRWgLna6+MKaVoShqKIRYqgE0/WYNJmhsnxsX3A5/OB1+NBQglBw/vY9NdXEVdr447zetOuo7kx7rh+Ne6q027dv1yO3RJD0uSSD+6MGmHSakY4AAKBAAS4ikTB9Gfv7gvm2ur5C5218dgiBO82fBp3NF1Kn7lSKhhl5bilQIob6TR8MIfA7iwtY+Bf84N/dQ1JCGaazyUEXH7jpvNaU3SquTHmaP74levLC8+mLpRJbeVZrpEyBT1Epy0O58lShlgZD/z+AKxxknAmIM0EcH/wBTbbWkfea7m87mypl7m++sQ3dUWrdFxS5ds/0PgsJ9mXY2dL/PYzqqNWHZMGAZ8HAu7lxBOQRgKwgNfN/6nt86SZlovJrmsfCiYvatJNRRLT2Kk8T2iRiGw9JLfDC2RkvLZ43aZjPMAdZMPnQVokgH+TCkR3Jp//yGoQdlLJeGsmT6TPSU41aQ4V2s6wwa158lXElRrn7m3bafZPq66wACq1lejCQBfeJsYyOcFIp5zP9uWTVBctUre9jjm6KFH2kIq8az1Br4QekZGtB6kxrmB7/Dy7bqmivYAC8DtkvDc65ELtTUr0i0lDPjaVCH+1HSfne4uynuoZqcZw5DWVrfrgOxO1mtWRKnpzorbEP3GOKRrVMSTwECC/lSC3u9WSBXOVbH3NkhILj4t2Nuwpf9lOKVb07CFPDyOZM5UfzhqtYH42H1Mzo9WqJbOuSGR978gBwBBEoM8Ts/bTyt/9djIacRC7O05iL3qP2H0xQ273H1ev6/Pk1EDBQaG5khHYtAxurM49YD9JYdYaFQYdN24Ie948nD1QQT0JThHx6Ayxt+Mg/o46iL3wfWLnx1L62Q80lWGuUOIjBRLswQk1NqbLR8dqGIQDEgX4d5RY0VUo8z+fFsUSgugUuRed5gTzKdH+t1VBQ7Eiw3hMgUW+b0A70wD6qWQwZAv2AR6K4O2SpEU9I/ebtOpgeE4U3ZwnYi/nRLERLR00FCqCxsocm6UmF+NmBQ2EwpDYm+f/ASgC2E25UNDDyDMNJcqNvhI63F2k3LhVnLvZW0qH+lll+qBGyRs8qkC8Kyuoe/kp/MvyPsAZMb0qVWisUAuGq9Qv+t6iM7qUlKiXzRUPV6lCxgoV3sOQwsSk/vHbY/C43f/DDf8AFY3PvOIVCJ8AAAAASUVORK5CYII=");
				}
				catch
				{
				}
				return productDescription;
			}
		}

		/// <summary>
		/// Returns the checks in a fixed order: WMI, the BitGuard warning, the .NET Framework,
		/// three redistributables, and then the running-process checks added after the initializer.
		/// </summary>
		public override List<ProductRequirement> GetRequirements()
		{
			// For the .NET Framework entry, every RebootCodes value is also in SuccessCodes, so
			// those exit codes count as success and also signal a reboot. The redistributables
			// list no RebootCodes.
			List<ProductRequirement> list = new List<ProductRequirement>
			{
				new WMIRequirement(),
				new BitGuardWarningRequirement(),
				new DotNetFrameworkRequirement
				{
					VersionDotNet = "v4.0 Full",
					ResourceName = "dotnet",
					Parameters = "/norestart",
					SuccessCodes = new List<int>
					{
						0,
						1641,
						3010
					},
					RebootCodes = new List<int>
					{
						1641,
						3010
					}
				},
				new RedistributableRequirement
				{
					ResourceName = "vcredist2010x86",
					Version = "2010 x86",
					Link = "https://www.microsoft.com/en-US/download/details.aspx?id=5555",
					Parameters = "/q /norestart",
					SuccessCodes = new List<int>
					{
						0,
						3010,
						5100
					}
				},
				new RedistributableRequirement
				{
					ResourceName = "vcredist2010x64",
					Version = "2010 x64",
					Link = "https://www.microsoft.com/en-US/download/details.aspx?id=14632",
					Parameters = "/q /norestart",
					SuccessCodes = new List<int>
					{
						0,
						3010,
						5100
					}
				},
				new RedistributableRequirement
				{
					ResourceName = "vcredist2013x86",
					Version = "2013 x86",
					Link = "https://www.microsoft.com/en-US/download/details.aspx?id=40784",
					Parameters = "/q /norestart",
					SuccessCodes = new List<int>
					{
						0,
						3010,
						5100
					}
				}
			};
			// A running-process requirement is added for GallaNoMCS in every build, and for
			// GallaNo only in non-MCS builds.
			list.Add(new RunningProcessRequirement
			{
				ProcessName = "GallaNoMCS"
			});
			if (!"GallaNo Demo".StartsWith("GallaNo MCS"))
			{
				list.Add(new RunningProcessRequirement
				{
					ProcessName = "GallaNo"
				});
			}
			// The list holds seven entries, because the name test is false for this product name.
			return list;
		}

		/// <summary>
		/// Returned as a relative path; MCS builds use a nested GallaNoTrainer folder.
		/// </summary>
		public override string ProductAppDataPath
		{
			get
			{
				if ("GallaNo Demo".StartsWith("GallaNo MCS"))
				{
					return "CyneRex\\GallaNo\\2\\GallaNoTrainer";
				}
				return "CyneRex\\GallaNo\\2";
			}
		}

		/// <summary>
		/// Builds the actions in the order they run, matching their StartPercent order: register at
		/// 0, extract at 10, RC2 copy at 80, config copy at 85, uninstaller at 90, licenses at 95,
		/// and module cleanup at 98.
		/// </summary>
		protected override List<InstallerAction> InstallActions()
		{
			List<InstallerAction> list = new List<InstallerAction>();
			RegisterProductAction registerProductAction = new RegisterProductAction
			{
				StartPercent = 0
			};
			// Unpacks the "Product.pack" resource from a stream into InstallProductPath.
			ExtractFilesAction extractFilesAction = new ExtractFilesAction
			{
				StartPercent = 10,
				NeedRegister = true,
				FromStream = true,
				ArchiveResource = "Product.pack",
				TargetDir = this.InstallProductPath
			};
			// These stay null unless an earlier product is being updated or settings are imported,
			// and they are added to the list only under the matching conditions below.
			CopyFolderAction copyConfigsAction = null;
			CopyFolderAction copyOldRC2Action = null;
			if (this.UpdatedProduct != null)
			{
				// An old-style install forces ImportOldSettings, which leads to the config copy
				// being built below.
				if (this.UpdatedProduct.OldInstallStyle)
				{
					this.ImportOldSettings = true;
				}
				// Carries the earlier install's Progs\RC2 folder over to the same relative place
				// in the new install path.
				copyOldRC2Action = new CopyFolderAction
				{
					StartPercent = 80,
					FolderPath = Path.Combine(this.UpdatedProduct.InstallDir, "Progs\\RC2"),
					CopyFolderPath = Path.Combine(this.InstallProductPath, "Progs\\RC2")
				};
			}
			if (this.ImportOldSettings)
			{
				// Copies only the listed .config files from the earlier install's Progs folder
				// into a Configs folder under the roaming application data folder. This action
				// reads UpdatedProduct.InstallDir.
				copyConfigsAction = new CopyFolderAction
				{
					StartPercent = 85,
					WhiteList = new List<string>
					{
						"JsdatiCaptcha.dll.config",
						"MicrosoftTranslate.dll.config",
						"RipCaptcha.dll.config",
						"RuCaptcha.dll.config",
						"RuoKuaiCaptcha.dll.config",
						"SmsActivate.dll.config",
						"SmsReg.dll.config",
						"SmsVk.dll.config",
						"UuwiseCaptcha.dll.config",
						"YandexTranslate.dll.config",
						"CyneRex.Spintax.ArticleForge.dll.config",
						"CyneRex.Spintax.WordAi.dll.config",
						"Anti-Captcha.dll.config",
						"BaiduTranslate.dll.config",
						"BypassCaptcha.dll.config",
						"GallaNo2.dll.config",
						"CaptchaBot.dll.config",
						"DeathByCaptcha.dll.config",
						"DeCaptcher.dll.config",
						"GoogleTranslate.dll.config",
						"GoogleTranslateGet.dll.config",
						"GoogleTranslateViaWebInterface.dll.config",
						"ImageDecodersCaptchaModule.dll.config",
						"ImageTyperzCaptchaModule.config",
						"ImageTyperzCaptchaModule.dll.config"
					},
					FolderPath = this.UpdatedProduct.InstallDir + "\\Progs",
					CopyFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CyneRex\\Configs"
				};
			}
			// The uninstaller is registered with this assembly's DLL name and the "uninstall"
			// resource.
			CreateUninstallerAction createUninstallerAction = new CreateUninstallerAction
			{
				StartPercent = 90,
				UninstallDllName = "Instructions.dll",
				UninstallResourceName = "uninstall"
			};
			SetLicensesAction setLicensesAction = new SetLicensesAction
			{
				StartPercent = 95,
				Licenses = this.Licenses,
				LocalExtractDirectory = "Progs"
			};
			// Wraps DeleteZLModuleDescriptions as the last step. That method returns true on every
			// path, so this step never reports failure.
			CustomAction deleteZLDescriptionsAction = new CustomAction();
			deleteZLDescriptionsAction.CustomName = "Delete CyneRex module description";
			deleteZLDescriptionsAction.StartPercent = 98;
			deleteZLDescriptionsAction.DoFunc = new DotNet4Replacement.Func<bool>(this.DeleteZLModuleDescriptions);
			list.Add(registerProductAction);
			list.Add(extractFilesAction);
			// The config copy is added only when UpdatedProduct is present and OldInstallStyle is
			// set. If ImportOldSettings was set some other way, the action is built but not used.
			if (this.UpdatedProduct != null)
			{
				list.Add(copyOldRC2Action);
				if (this.UpdatedProduct.OldInstallStyle)
				{
					list.Add(copyConfigsAction);
				}
			}
			list.Add(createUninstallerAction);
			list.Add(setLicensesAction);
			list.Add(deleteZLDescriptionsAction);
			return list;
		}

		/// <summary>
		/// Stops processes in the install folder, reads the recorded file list, removes those
		/// files, then unregisters the product.
		/// </summary>
		protected override List<InstallerAction> UninstallActions()
		{
			List<InstallerAction> list = new List<InstallerAction>();
			KillProcessesAction killProcessesAction = new KillProcessesAction
			{
				StartPercent = 0,
				WorkingDirectory = this.InstallProductPath
			};
			// With no UpdatedProduct, RegistryPath is an empty string instead of null.
			GetFileListAction getFileListAction = new GetFileListAction
			{
				StartPercent = 0,
				RegistryPath = ((this.UpdatedProduct != null) ? this.UpdatedProduct.RegistryPath : string.Empty)
			};
			// Takes getFileListAction's PathList. The list order puts the file-list step before
			// removal.
			RemoveFilesAction removeFilesAction = new RemoveFilesAction
			{
				StartPercent = 10,
				PathList = getFileListAction.PathList
			};
			UnregisterProductAction unregisterProductAction = new UnregisterProductAction
			{
				StartPercent = 90,
				Updated = this.UpdatedProduct
			};
			list.Add(killProcessesAction);
			list.Add(getFileListAction);
			list.Add(removeFilesAction);
			list.Add(unregisterProductAction);
			return list;
		}

		/// <summary>
		/// Runs the full install list first and then the uninstall list, which targets
		/// UpdatedProduct through the registry path and unregister step.
		/// </summary>
		protected override List<InstallerAction> UpdateActions()
		{
			List<InstallerAction> list = new List<InstallerAction>();
			List<InstallerAction> installActions = this.InstallActions();
			List<InstallerAction> uninstallActions = this.UninstallActions();
			foreach (InstallerAction action in installActions)
			{
				// Integer halving maps install percents into 0–49. For example, 0, 10, 80, 85, 90,
				// 95 and 98 become 0, 5, 40, 42, 45, 47 and 49.
				action.StartPercent = action.StartPercent / 2;
			}
			foreach (InstallerAction action in uninstallActions)
			{
				// Uninstall percents move into 50–95. For example, 0, 0, 10 and 90 become 50, 50,
				// 55 and 95, so progress keeps rising after the install half.
				action.StartPercent = 50 + action.StartPercent / 2;
			}
			list.AddRange(installActions);
			list.AddRange(uninstallActions);
			return list;
		}

		/// <summary>
		/// Non-MCS builds get desktop and Programs-menu GallaNo shortcuts. The MCS shortcuts and
		/// Diagnostic are added in every build.
		/// </summary>
		protected override List<ProductShortcut> GetShortcuts()
		{
			List<ProductShortcut> list = new List<ProductShortcut>();
			// Read once so that every shortcut path below is combined against the same base
			// folder.
			string installPath = this.InstallProductPath;
			if (!"GallaNo Demo".StartsWith("GallaNo MCS"))
			{
				ProductShortcut shortcutDesktop = new ProductShortcut
				{
					Destination = ShortcutDestinationEnum.Desctop,
					Name = "GallaNo 2 Pro " + this.ProductDescription.Locale + " " + this.ProductDescription.Version,
					IconLocation = Path.Combine(installPath, "Progs\\GallaNo.exe"),
					TargetPath = Path.Combine(installPath, "Progs\\GallaNo.exe")
				};
				ProductShortcut shortcutMenu = new ProductShortcut
				{
					Destination = ShortcutDestinationEnum.ProgramsMenu,
					Name = "GallaNo 2 Pro " + this.ProductDescription.Locale + " " + this.ProductDescription.Version,
					IconLocation = Path.Combine(installPath, "Progs\\GallaNo.exe"),
					TargetPath = Path.Combine(installPath, "Progs\\GallaNo.exe")
				};
				// A chained assignment overwrites both initializer names with one shared Demo
				// label, which is built from the Locale and Version of the description.
				shortcutMenu.Name = (shortcutDesktop.Name = "GallaNo 2 Demo " + this.ProductDescription.Locale + " " + this.ProductDescription.Version);
				list.Add(shortcutDesktop);
				list.Add(shortcutMenu);
			}
			// These two shortcuts and Diagnostic are added after the optional pair, so the list
			// holds three or five entries.
			ProductShortcut mcsShortcutDesktop = new ProductShortcut
			{
				Destination = ShortcutDestinationEnum.Desctop,
				Name = "GallaNo MCS " + this.ProductDescription.Locale + " " + this.ProductDescription.Version,
				IconLocation = Path.Combine(installPath, "Progs\\GallaNoMCS.exe"),
				TargetPath = Path.Combine(installPath, "Progs\\GallaNoMCS.exe")
			};
			ProductShortcut mcsShortcutMenu = new ProductShortcut
			{
				Destination = ShortcutDestinationEnum.ProgramsMenu,
				Name = "GallaNo MCS " + this.ProductDescription.Locale + " " + this.ProductDescription.Version,
				IconLocation = Path.Combine(installPath, "Progs\\GallaNoMCS.exe"),
				TargetPath = Path.Combine(installPath, "Progs\\GallaNoMCS.exe")
			};
			ProductShortcut diagnosticShortcut = new ProductShortcut
			{
				Destination = ShortcutDestinationEnum.ProgramsMenu,
				Name = "Diagnostic",
				IconLocation = Path.Combine(installPath, "Progs\\Diagnostic.exe"),
				TargetPath = Path.Combine(installPath, "Progs\\Diagnostic.exe")
			};
			list.Add(mcsShortcutDesktop);
			list.Add(mcsShortcutMenu);
			list.Add(diagnosticShortcut);
			return list;
		}

		/// <summary>
		/// Intentionally left empty: no extra operations are run.
		/// </summary>
		public override void DoCustomOperations()
		{
		}

		/// <summary>
		/// No work is done after the actions complete.
		/// </summary>
		public override void PostActions()
		{
		}

		/// <summary>
		/// The path is built from InstallPath plus the product Name, e.g. ...\GallaNo
		/// Demo\Progs\GallaNo.exe. The option starts checked.
		/// </summary>
		public override RunAfterProcessDesc GetRunAfterProcess()
		{
			// Both branches differ only in the executable file name. The Name label text is the
			// same.
			if ("GallaNo Demo".StartsWith("GallaNo MCS"))
			{
				return new RunAfterProcessDesc
				{
					Name = "Запустить программу после установки",
					Path = this.InstructionProcessor.InstallPath + "\\" + this.ProductDescription.Name + "\\Progs\\GallaNoMCS.exe",
					Checked = true
				};
			}
			return new RunAfterProcessDesc
			{
				Name = "Запустить программу после установки",
				Path = this.InstructionProcessor.InstallPath + "\\" + this.ProductDescription.Name + "\\Progs\\GallaNo.exe",
				Checked = true
			};
		}

		/// <summary>
		/// Removes ModulesSettings.xml from the roaming application data folder if it exists. A
		/// missing file is not an error, and every path returns true, including the exception path.
		/// </summary>
		private bool DeleteModuleDescriptions()
		{
			bool result;
			try
			{
				if ("GallaNo Demo".StartsWith("GallaNo MCS"))
				{
					result = true;
				}
				else
				{
					Logger.Write("DeleteModuleDescriptions start");
					// The path is built as roaming AppData plus a fixed vendor subfolder. The same
					// path is used by the other module-description helpers, so they all act on one
					// file.
					string appDataPath = string.Format("{0}\\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
					string settingsPath = Path.Combine(appDataPath, "GallaNo\\2\\GallaNo\\ModulesSettings.xml");
					if (File.Exists(settingsPath))
					{
						File.Delete(settingsPath);
					}
					Logger.Write("DeleteModuleDescriptions finish");
					result = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Write("DeleteModuleDescriptions error:" + ex.Message, Logger.MessageStatus.Error);
				// Errors are logged but still reported as success, so a failed delete does not
				// stop the caller.
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Rewrites ModulesSettings.xml so that only the user-module category survives. Its inner
		/// XML is copied under a new GallaNoModules root as Category0, and all other categories are
		/// dropped.
		/// </summary>
		private bool DeleteZLModuleDescriptions()
		{
			bool result;
			try
			{
				if ("GallaNo Demo".StartsWith("GallaNo MCS"))
				{
					result = true;
				}
				else
				{
					Logger.Write("DeleteZLModuleDescriptions start");
					string appDataPath = string.Format("{0}\\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
					string settingsPath = Path.Combine(appDataPath, "GallaNo\\2\\GallaNo\\ModulesSettings.xml");
					if (File.Exists(settingsPath))
					{
						XmlDocument xmlDocument = new XmlDocument();
						// A malformed or unreadable file throws here, is logged by the catch, and
						// the method still returns true, leaving the file unchanged.
						xmlDocument.Load(settingsPath);
						XmlNode root = xmlDocument.DocumentElement;
						string innerXml = string.Empty;
						if (root != null)
						{
							// Takes the first child whose Name attribute equals "* User modules".
							// If none matches, innerXml stays empty and an empty Category0 is
							// written.
							foreach (XmlNode node in root)
							{
								if (node.Attributes != null && node.Attributes["Name"].Value == "* User modules")
								{
									innerXml = node.InnerXml;
									break;
								}
							}
						}
						XmlDocument usersDocument = new XmlDocument();
						XmlNode usersRoot = usersDocument.CreateNode(XmlNodeType.Element, "GallaNoModules", string.Empty);
						XmlNode category = usersDocument.CreateNode(XmlNodeType.Element, "Category0", string.Empty);
						if (category.Attributes != null)
						{
							// The new category gets the same Name attribute value, so a later read
							// finds it by the same test.
							category.Attributes.Append(usersDocument.CreateAttribute("Name", string.Empty)).Value = "* User modules";
						}
						category.InnerXml = innerXml;
						usersRoot.AppendChild(category);
						usersDocument.AppendChild(usersRoot);
						// Overwrites the original file in place. Nothing is written when the file
						// did not exist.
						usersDocument.Save(settingsPath);
					}
					Logger.Write("DeleteZLModuleDescriptions finish");
					result = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Write("DeleteZLModuleDescriptions error:" + ex.Message, Logger.MessageStatus.Error);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Writes a fresh ModulesSettings.xml that lists every *.cm file in the installed
		/// Progs\Modules folder and ends with an empty UserModules element. Unlike the delete
		/// helpers, it returns false on any exception.
		/// </summary>
		private bool CreateModuleDescriptions()
		{
			bool result;
			try
			{
				if ("GallaNo Demo".StartsWith("GallaNo MCS"))
				{
					result = true;
				}
				else
				{
					Logger.Write("CreateModuleDescriptions start");
					string modulesPath = this.InstructionProcessor.InstallPath + "\\" + this.ProductDescription.Name + "\\Progs\\Modules\\";
					// Throws if the modules folder is missing, which makes the method return
					// false. The returned entries are full paths, and their order is whatever the
					// file system gives.
					string[] files = Directory.GetFiles(modulesPath, "*.cm");
					XmlDocument xmlDocument = new XmlDocument();
					XmlNode rootNode = xmlDocument.CreateNode(XmlNodeType.Element, "GallaNoModules", string.Empty);
					XmlNode listNode = xmlDocument.CreateNode(XmlNodeType.Element, "ZLModules", string.Empty);
					for (int i = 0; i < files.Length; i++)
					{
						// Element names are 1-based: with three files, the names are Item1, Item2
						// and Item3, each holding one path as text.
						XmlNode itemNode = xmlDocument.CreateNode(XmlNodeType.Element, string.Format("Item{0}", i + 1), string.Empty);
						itemNode.InnerText = files[i];
						listNode.AppendChild(itemNode);
					}
					rootNode.AppendChild(listNode);
					xmlDocument.AppendChild(rootNode);
					// listNode is reused for a second, empty sibling that is appended after
					// ZLModules.
					listNode = xmlDocument.CreateNode(XmlNodeType.Element, "UserModules", string.Empty);
					rootNode.AppendChild(listNode);
					string appDataPath = string.Format("{0}\\CyneRex", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
					string settingsPath = Path.Combine(appDataPath, "GallaNo\\2\\GallaNo\\ModulesSettings.xml");
					// Creates the settings folder chain first so that Save does not fail on a
					// fresh profile.
					string directoryName = Path.GetDirectoryName(settingsPath);
					if (!Directory.Exists(directoryName))
					{
						Directory.CreateDirectory(directoryName);
					}
					xmlDocument.Save(settingsPath);
					Logger.Write("CreateModuleDescriptions finish");
					result = true;
				}
			}
			catch (Exception ex)
			{
				Logger.Write("CreateModuleDescriptions error:" + ex.Message, Logger.MessageStatus.Error);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Deletes the installed Progs\Modules folder and everything under it, returning false with
		/// a hint in the log if the delete throws, for example when the folder is missing or in
		/// use.
		/// </summary>
		private bool DeleteOldModules()
		{
			bool result;
			try
			{
				Logger.Write("DeleteOldModules start");
				string modulesPath = this.InstructionProcessor.InstallPath + "\\" + this.ProductDescription.Name + "\\Progs\\Modules\\";
				// The recursive flag is required. Without it, a non-empty folder makes Delete
				// throw.
				Directory.Delete(modulesPath, true);
				Logger.Write("DeleteOldModules finish");
				result = true;
			}
			catch (Exception ex)
			{
				Logger.Write("DeleteOldModules error:" + ex.Message + " | Note: Try to uninstall previous version and start new install again", Logger.MessageStatus.Error);
				result = false;
			}
			return result;
		}
	}
}
