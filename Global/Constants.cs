/*
 * Holds the fixed strings the rest of the program matches against: step names, step types, form
 * data sources, macro names, captcha module parameter names, separator tokens and option keys.
 * Nearly everything is const, so callers in other assemblies get the values built in, and a change
 * here needs those callers rebuilt. The three static string fields near the end are the exception
 * and can be reassigned at run time. The separator and replacement tokens are chosen so that the
 * patterns defined here do not match inside one another.
 */
using System;
using System.Collections.Generic;

namespace Global
{
    /// <summary>
    /// Static class, so it is never instantiated and every member is reached as Constants.Name.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// шаги
        /// </summary>
        public const string stepGet = "Get";
        /// <summary>
        /// Step names are PascalCase and compared as exact strings, so casing such as
        /// "MailConfirmation" is part of the value and renaming one changes what every comparison
        /// sees.
        /// </summary>
        public const string stepPost = "Post";
        public const string stepRecognition = "Recognition";
        public const string stepMailConfirmation = "MailConfirmation";
        public const string stepPause = "Pause";
        public const string stepSaveResults = "SaveResults";
        public const string stepConfirmResults = "ConfirmResults";

        /// <summary>
        /// типы шагов
        /// </summary>
        public const string typeRiseEvent = "rise_event";
        /// <summary>
        /// Step type values are lower-case words joined by underscores, unlike the PascalCase step
        /// names above; typeFormPostString, for example, holds "form_post_string".
        /// </summary>
        public const string typeInvokeJs = "invoke_js";
        public const string typeSetInputValue = "set_input_value";
        public const string typeGetInputValue = "get_input_value";
        public const string typeClickByAnchor = "click_by_anchor";
        public const string typeFormPostString = "form_post_string";
        public const string typeGetPostUrl = "get_post_url";
        public const string typeGetCaptchaUrl = "get_captcha_url";
        public const string typePause = "pause";
        public const string typeCaptchaRecognition = "captcha_recognition";
        public const string typeReindex = "reindex";

        /// <summary>
        /// Источники данных для формы
        /// </summary>
        public const string sourceStatic = "static";
        /// <summary>
        /// Source keys follow the same lower-case, underscore style, as in "from_file"; the value
        /// of sourceMacross is "macros".
        /// </summary>
        public const string sourcePage = "page";
        public const string sourceMacross = "macros";
        public const string sourceFromFile = "from_file";
        public const string sourceCookie = "cookie";

        /// <summary>
        /// Шаблон выделения макроса для парсинга набора инструкций
        /// </summary>
        public const string parseMacrossRE = @"\{\-[\w\W]*?\-\}";

        /// <summary>
        /// Шаблон выделения параметров и значений для парсинга параметров макроса 
        /// </summary>
        public const string splitByDelimiter = @"\-\|\-";
        /// <summary>
        /// _delimiter is the literal text that splitByDelimiter matches: the pattern escapes each
        /// of the three characters of "-|-", so the two strings must be changed together to stay in
        /// agreement.
        /// </summary>
        public const string _delimiter = "-|-";
        /// <summary>
        /// Replacement text paired with _delimiter; it contains neither '-' nor '|', so
        /// splitByDelimiter never matches inside it, and "a$$$$$deli$$$$$b" stays one piece when
        /// split on that pattern.
        /// </summary>
        public const string _delimiterReplacement = "$$$$$deli$$$$$";

        /// <summary>
        /// The macro pattern parseMacrossRE matches from an opening "{-" to the nearest "-}",
        /// across line breaks because [\w\W] accepts any character; the lazy quantifier gives two
        /// matches for "{-a-}{-b-}" rather than one running to the last "-}".
        /// </summary>
        public const string openBracket = "{-";
        /// <summary>
        /// Like the delimiter replacement, both bracket replacements contain no '{', '}', '-' or
        /// '|', so text holding them is neither matched by parseMacrossRE nor split by
        /// splitByDelimiter.
        /// </summary>
        public const string openBracketReplacement = "$$$$$$open$$$$$$";
        public const string closeBracket = "-}";
        public const string closeBracketReplacement = "$$$$$$close$$$$$$";

        /// <summary>
        /// Макросы
        /// </summary>
        #region Tools

        public const string macSubString = "String.SubString";
        /// <summary>
        /// Most macro names have the form Group.Member, such as "String.Replace", with the group
        /// word matching the block each constant sits in; a few further down are single words or
        /// other text.
        /// </summary>
        public const string macReplace = "String.Replace";
        public const string macInsert = "String.Insert";
        public const string macToUpper = "String.ToUpper";
        public const string macToLower = "String.ToLower";
        public const string macSplit = "String.Split";
        public const string macStringToTranslit = "String.ToTranslit";
        public const string macEnter = "String.Enter";
        public const string macSpace = "String.Space";
        public const string macTab = "String.Tab";
        public const string macCodeToChar = "String.CodeToChar";
        public const string macSpyntax = "String.Spintax";
        public const string macRemoveDuplicates = "String.RemoveDuplicates";
        public const string macSplitCount = "String.SplitCount";

        public const string macPersonFirstName = "Person.FirstName";
        public const string macPersonLastName = "Person.LastName";
        public const string macPersonHumanLogin = "Person.HumanLogin";

        public const string macRegExp = "RegExp.RegExp";
        public const string macRegExpReplace = "RegExp.Replace";
        public const string macRegExpSplit = "RegExp.Split";
        public const string macRegExpEscape = "RegExp.Escape";

        public const string macRandomInt = "Random.Int";
        public const string macRandomDouble = "Random.Double";
        public const string macRandomUserAgent = "Random.UserAgent";
        public const string macRandomFileInDirectory = "Random.FileInDirectory";
        public const string macRandomDirectoryInDirectory = "Random.DirectoryInDirectory";
        public const string macRandomText = "Random.Text";
        public const string macRandomShuffle = "Random.Shuffle";

        public const string macEnvironmentMachineName = "Environment.MachineName";
        public const string macEnvironmentOSVersion = "Environment.OSVersion";
        public const string macEnvironmentProcessorCount = "Environment.ProcessorCount";
        public const string macEnvironmentTickCount = "Environment.TickCount";
        public const string macEnvironmentUserDomainName = "Environment.UserDomainName";
        public const string macEnvironmentUserName = "Environment.UserName";
        public const string macEnvironmentCurrentUser = "Environment.CurrentUser";

        public const string macTimeNow = "TimeNow.TimeNow";
        public const string macTimeNowMillisecond = "TimeNow.Millisecond";
        public const string macTimeNowSecond = "TimeNow.Second";
        public const string macTimeNowMinute = "TimeNow.Minute";
        public const string macTimeNowHour = "TimeNow.Hour";
        public const string macTimeNowDay = "TimeNow.Day";
        public const string macTimeNowDayOfWeek = "TimeNow.DayOfWeek";
        public const string macTimeNowDate = "TimeNow.Date";
        public const string macTimeNowMonth = "TimeNow.Month";
        public const string macTimeNowYear = "TimeNow.Year";
        public const string macTimeUnixTime = "TimeNow.UnixTime";

        public const string macFieldData = "FieldData.FieldData";
        /// <summary>
        /// Unlike the dotted names around it, this value and those of macProjectJson,
        /// macProjectXml, macVariable, macGlobalVariable, macList, macTable and macProfile are
        /// single words with no group part.
        /// </summary>
        public const string macPause = "Pause";

        public const string macProjectName = "Project.Name";
        public const string macProjectDirectory = "Project.Directory";
        public const string macProjectProxyRules = "Project.ProxyRules";
        public const string macProjectProxy = "Project.Proxy";
        public const string macProjectLastExecutedActionId = "Project.LastExecutedActionId";
        public const string macProjectLastExecutedActionElapsedTime = "Project.LastExecutedActionElapsedTime";

        public const string macProjectJson = "Json";
        public const string macProjectXml = "Xml";

        /// <summary>
        /// This name is the two characters "//" rather than a Group.Member word, so it has no group
        /// prefix to be recognised by.
        /// </summary>
        public const string macApplicationStartupPath = "//";

        public const string macFileCountOfStrings = "File.CountOfStrings";
        public const string macFileGetString = "File.GetString";
        public const string macFileGetBlock = "File.GetBlock";
        public const string macFileAppendString = "File.AppendString";
        public const string macFileExists = "File.Exists";
        public const string macFileCopy = "File.Copy";

        public const string macDirectoryCountOfFiles = "Directory.CountOfFiles";
        public const string macDirectoryRandomFile = "Directory.RandomFile";
        public const string macDirectorySubItem = "Directory.SubItem";
        public const string macDirectoryDeleteFile = "Directory.DeleteFile";
        public const string macDirectorySelfDelete = "Directory.SelfFile";
        public const string macDirectoryDeleteFileByMask = "Directory.DeleteFileByMask";

        public const string macJSExecute = "JS.Execute";
        public const string macJSPrepString = "JS.PrepString";
        public const string macJSAlert = "JS.Alert";

        /// <summary>
        /// Counter and Global macros share the member words Set, Get, Add and Multiple; only the
        /// group part before the dot tells them apart.
        /// </summary>
        public const string macCounterSet = "Counter.Set";
        public const string macCounterGet = "Counter.Get";
        public const string macCounterAdd = "Counter.Add";
        public const string macCounterMultiple = "Counter.Multiple";

        public const string macGlobalSet = "Global.Set";
        public const string macGlobalGet = "Global.Get";
        public const string macGlobalCounterSet = "Global.CounterSet";
        public const string macGlobalCounterGet = "Global.CounterGet";
        public const string macGlobalCounterAdd = "Global.CounterAdd";
        public const string macGlobalCounterMultiple = "Global.CounterMultiple";

        public const string macNetworkGet = "Network.Get";
        public const string macNetworkGetProxy = "Network.GetProxy";

        public const string macVariable = "Variable";
        public const string macGlobalVariable = "GlobalVariable";
        public const string macList = "List";
        public const string macTable = "Table";
        public const string macProfile = "Profile";

        public const string macPageSourceText = "Page.Source";
        public const string macPageDomText = "Page.Dom";
        public const string macPageText = "Page.Text";
        public const string macPageUrl = "Page.Url";
        public const string macPageDomain = "Page.Domain";
        public const string macPageFullDomain = "Page.FullDomain";
        public const string macPageLastAlertTitle = "Page.LastAlertTitle";
        public const string macPageLastAlertText = "Page.LastAlertText";
        public const string macPageLastDownloadedFile = "Page.LastDownloadedFile";

        #endregion

        /// <summary>
        /// Имена параметров модуля Captcha
        /// </summary>
        public const string parSaveDirectory = "SaveDirectory";
        /// <summary>
        /// Captcha module parameter names are PascalCase;
        /// parAdditionalParametersForCaptchaRecognitionModule holds the shorter text
        /// "AdditionalParameters".
        /// </summary>
        public const string parSaveAnswerType = "SaveAnswerType";
        public const string parIgnoreSorry = "IgnoreSorry";
        public const string parScaleFactor = "ScaleFactor";
        public const string parMergeCaptchas = "MergeCaptchas";
        public const string parLastMergedCaptcha = "LastMergedCaptcha";
        public const string parAdditionalParametersForCaptchaRecognitionModule = "AdditionalParameters";


        /// <summary>
        /// Шаблон выделения параметров
        /// </summary>
        public const string regexps_delimiter = "$$$$$1$$$$$";
        /// <summary>
        /// array_delimiter "$$$" occurs inside regexps_delimiter "$$$$$1$$$$$" and inside every
        /// dollar-sign replacement string above, so splitting text on "$$$" also cuts through any
        /// of those tokens it contains.
        /// </summary>
        public const string array_delimiter = "$$$";
        /// <summary>
        /// struct_delimiter contains no '$', so it never overlaps the dollar-sign tokens.
        /// </summary>
        public const string struct_delimiter = "%##%##%";
        public const string default_profile_answer = "Определятся ОС";

        /// <summary>
        /// Field and row separators are distinct eight-character tokens that both begin with "-|"
        /// and end with "|-" but do not contain "-|-", so splitByDelimiter does not match inside
        /// either of them.
        /// </summary>
        public const string fieldSeparator = "-|rH?2|-";
        public const string rowSeparator = "-|3K?r|-";

        /// <summary>
        /// Category and subcategory names, all single PascalCase words.
        /// </summary>
        public const string catZenvalorPoster = "ZenvalorPoster";
        public const string catProjectMaker = "ProjectMaker";
        public const string subcatInterface = "Interface";
        public const string subcatInstance = "Instance";

        /// <summary>
        /// These three are static fields rather than const, so they can be assigned at run time;
        /// reading cookieLocation or cacheLocation before any assignment gives an empty string.
        /// </summary>
        public static string cookieLocation = string.Empty;
        public static string cacheLocation = string.Empty;

        /// <summary>
        /// A bare file name with no directory part; passed straight to a file API, it resolves
        /// against the process's current working directory.
        /// </summary>
        public static string settingglobalfile = "globalsettings.settings";

        public const string NOT_SET = "имя файла не указано";
        /// <summary>
        /// Option keys from CLEAR_COOKIE to INSERT_PRDIR_MACROS hold PascalCase words compared as
        /// exact strings; INSERT_PRDIR_MACROS stores "InsertProjectDirMacros".
        /// </summary>
        public const string CLEAR_COOKIE = "ClearCookie";
        public const string CLEAR_PROFILE = "ClearProfile";
        public const string SEARCH_ALL_FORMS = "SearchAllForms";
        public const string SEARCH_ALL_DOCS = "SearchAllDocs";
        public const string INSERT_PRDIR_MACROS = "InsertProjectDirMacros";
        /// <summary>
        /// The prefix is six characters including the colon, so Remove(0, 6) or Substring(6) leaves
        /// exactly the text that follows it.
        /// </summary>
        public const string selecteditems_regexp = "Regex:";
    }
}
