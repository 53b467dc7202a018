/*
 * For each import entry, finds exactly one source file and one target file whose full path matches
 * the entry's pattern, then either copies the whole source over the target or copies selected XML
 * values from source to target. If either side has no match, a warning is logged and the entry is
 * skipped; two or more matches throw and end the run. SourceFiles and TargetFiles must be set
 * before Do is called. Each parameter is found by the same XPath in both documents, and the target
 * is saved after all of them are tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace InstInterface.InstallerActions
{
	public class XmlImportSettingsAction : InstallerAction
	{
		/// <summary>
		/// One import entry: a path pattern that picks the file pair, plus the XML values to carry
		/// over. An empty list means the whole file is copied.
		/// </summary>
		public class XmlImportConf
		{
			public string ConfigSearch { get; set; }
			private readonly List<ParamSearch> paramsList = new List<ParamSearch>();
			public List<ParamSearch> ParamsList { get { return paramsList; } }
		}

		/// <summary>
		/// Without an AttributeName (null or empty), Do copies the node's inner text; with one, it
		/// copies only that attribute's value.
		/// </summary>
		public struct ParamSearch
		{
			public string NodeSearch { get; set; }
			public string AttributeName { get; set; }

			public ParamSearch( string nodeSearch )
			{
				// Assigning a freshly initialised value to this sets NodeSearch and leaves
				// AttributeName null.
				this = new ParamSearch
					{
						NodeSearch = nodeSearch
					};
			}

			public ParamSearch( string nodeSearch, string attributeName )
			{
				this = new ParamSearch
					{
						NodeSearch = nodeSearch,
						AttributeName = attributeName,
					};
			}
		}

		/// <summary>
		/// Do handles the entries in list order, and each one is independent of the others.
		/// </summary>
		private readonly List<XmlImportConf> importList = new List<XmlImportConf>();
		public List<XmlImportConf> ImportList { get { return importList; } }
		private List<FileSystemInfo> sourceFiles;
		public List<FileSystemInfo> SourceFiles { get { return sourceFiles; } set { sourceFiles = value; } }
		private List<FileSystemInfo> targetFiles;
		public List<FileSystemInfo> TargetFiles { get { return targetFiles; } set { targetFiles = value; } }

		public override string Name { get { return "XML файл настройки"; } }

		public override bool Do()
		{
			foreach( XmlImportConf xmlImportConf in importList )
			{
				// The search is a regular expression over FullName; a backslash in it is doubled so
				// that it matches the path separator itself.
				string confSearch = xmlImportConf.ConfigSearch.Replace( @"\", @"\\" );
				// IsMatch accepts the pattern anywhere in the path, and "." matches any character,
				// so a loose pattern can match several files and trigger the exception below.
				List<FileSystemInfo> sourceMatches = SourceFiles.FindAll( fsi => Regex.IsMatch( fsi.FullName, confSearch ) );
				if( sourceMatches.Count == 0 )
				{
					Logger.Write( String.Format( "Не найден файл конфигурации с регуляркой {0}", confSearch ), Logger.MessageStatus.Warning );
					continue;
				}
				if( sourceMatches.Count >= 2 )
					throw new ArgumentException( string.Format( "Найдено несколько файлов с регуляркой {0}", confSearch ) );
				FileSystemInfo source = sourceMatches[0];
				List<FileSystemInfo> targetMatches = TargetFiles.FindAll( fsi => Regex.IsMatch( fsi.FullName, confSearch ) );
				if( targetMatches.Count == 0 )
				{
					Logger.Write( String.Format( "Не найден файл кфоигурации для установки {0}", confSearch ), Logger.MessageStatus.Warning );
					continue;
				}
				if( targetMatches.Count >= 2 )
					throw new ArgumentException( String.Format( "Найдено несколько файлов кфоигурации для установки {0}", confSearch ) );
				FileSystemInfo target = targetMatches[0];
				if( xmlImportConf.ParamsList == null || xmlImportConf.ParamsList.Count == 0 )
				{
					try
					{
						// Overwrite is true, so an existing target is replaced. A copy failure is
						// only logged, and the loop moves on to the next entry.
						File.Copy( source.FullName, target.FullName, true );
						Logger.Write( String.Format( "Скопирован файл {0} в файл {1} ", source.FullName, target.FullName ) );
					}
					catch( Exception e )
					{
						Logger.Write( "Ошибка копирования" + e, Logger.MessageStatus.Warning );
					}
					continue;
				}
				XmlDocument docConfSource = new XmlDocument();
				XmlDocument docConfTarget = new XmlDocument();
				try
				{
					// The encoding is detected per file, so UTF-8 and ANSI files both load.
					using( StreamReader streamReader = new StreamReader( source.FullName, Utils.DetectEncodingUtf8OrAnsi( source.FullName ) ) )
					{
						docConfSource.Load( streamReader );
					}
					using( StreamReader streamReader = new StreamReader( target.FullName, Utils.DetectEncodingUtf8OrAnsi( target.FullName ) ) )
					{
						docConfTarget.Load( streamReader );
					}
				}
				catch( Exception e )
				{
					Logger.Write( "Ошибко доступа к файлам конфигурации" + e, Logger.MessageStatus.Warning );
					continue;
				}
				foreach( ParamSearch paramSearch in xmlImportConf.ParamsList )
				{
					try
					{
						// SelectSingleNode returns the first match or null. A null node throws on
						// the assignment, the catch logs it, and only that parameter is skipped.
						XmlNode sourceNode = docConfSource.SelectSingleNode( paramSearch.NodeSearch );
						XmlNode targetNode = docConfTarget.SelectSingleNode( paramSearch.NodeSearch );
						if( string.IsNullOrEmpty( paramSearch.AttributeName ) )
						{
							targetNode.InnerText =
								sourceNode.InnerText;
							Logger.Write( String.Format( "Установлен параметр {0} файле конфигурации {1} в {2} = {3} ", source.FullName, target.FullName, paramSearch.NodeSearch, targetNode.InnerText ) );
							continue;
						}
						targetNode.Attributes[paramSearch.AttributeName].Value =
							sourceNode.Attributes[paramSearch.AttributeName].Value;
						Logger.Write( String.Format( "Установлен параметр {0} файле конфигурации {1} в {2} - {3} = {4} ", source.FullName, target.FullName, paramSearch.NodeSearch, paramSearch.AttributeName, targetNode.Attributes[paramSearch.AttributeName].Value ) );
					}
					catch( Exception exception )
					{
						Logger.Write( "Ошибка настройки xml файла, проверьте настройки или обратитесь в Sunmark Systems" + exception, Logger.MessageStatus.Warning );
					}
				}
				// The whole target document is written back even if every parameter failed.
				docConfTarget.Save( target.FullName );
			}
			// The result is true whenever no exception escapes, whether or not entries were
			// skipped.
			return true;
		}

		public override void Undo()
		{
		}
	}
}
