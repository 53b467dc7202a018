using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyneRex.InterfacesLibrary;
using CyneRex.InterfacesLibrary.ProjectModel.Enums;
using CyneRex.LogLibrary;
using Global;
using Global.Fake;
using Microsoft.CSharp;
using Xunit;

namespace Tests.Global
{
    public class FakeModelTests
    {
        [Fact]
        public void FakeVariablesAreSavedAsXmlAndLoadedBack()
        {
            var variables = new FakeLocalVariables();
            variables.AddVariable("login").Value = "bob";
            variables.AddVariable("count").Value = "3";
            var file = Path.GetTempFileName();
            variables.SaveVariables(file);

            var loaded = new FakeLocalVariables();
            // DataSource is taken before loading, and its count of 2 afterwards shows that
            // LoadVariables fills the same bound list instead of replacing it.
            var bound = loaded.DataSource;
            loaded.LoadVariables(file);
            Assert.Equal(2, bound.Count);
            Assert.Equal(new[] { "login", "count" }, loaded.Keys);
            Assert.Equal("bob", loaded["login"].Value);
            // No group was set before saving, yet the loaded variable reports Summary.
            Assert.Equal(VariableGroupTypeV4.Summary, loaded["count"].Group);
            Assert.Equal(new[] { "login:bob", "count:3" }, loaded.Select(p => p.Key + ":" + p.Value.Value));
            Assert.Contains("<Name>login</Name>", File.ReadAllText(file));
        }

        [Fact]
        public void RemovingAVariableRemovesEveryEntryOfThatName()
        {
            var variables = new FakeLocalVariables();
            variables.AddVariable("x");
            variables.AddVariable("x");
            variables.AddVariable("y");
            variables.RemoveVariable("x");
            Assert.Equal(new[] { "y" }, variables.Keys);
            // A name with no entry makes the indexer throw rather than return null.
            Assert.Throws<InvalidOperationException>(() => variables["x"]);
        }

        [Fact]
        public void FakeProjectModelKeepsItsVariablesAndLogsToInternalError()
        {
            var model = new FakeProjectModel();
            ((FakeLocalVariables)model.Variables).AddVariable("v").Value = "1";
            Assert.Equal("1", model.Variables["v"].Value);
            Assert.Equal("FakeProjectDirectory\\", model.Path);

            var logged = new List<InternalErrorStruct>();
            Action<InternalErrorStruct> handler = logged.Add;
            InternalError.ErrorPutted += handler;
            try
            {
                model.SendErrorToLog("broken", "step 1");
                model.SendWarningToLog("careful");
            }
            finally
            {
                // ErrorPutted is static, so the handler is removed even on failure; otherwise it
                // would go on collecting other tests' log entries.
                InternalError.ErrorPutted -= handler;
            }
            Assert.Equal(new[] { "broken", "careful" }, logged.Select(e => e.ErrorMessage));
            Assert.Equal(InternalErrorStruct.ErrorType.wrong, logged[0].TypeOfError);
            Assert.Equal("step 1", logged[0].ErrorWay);
            Assert.Throws<NotImplementedException>(() => model.ExecuteMacro("{-Variable.v-}"));
        }

        [Fact]
        public void PluginIsCreatedFromItsDll()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var parameters = new CompilerParameters { OutputAssembly = Path.Combine(dir, "AlivePlugin.dll") };
            parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.ServiceModel.dll", typeof(IWcfService).Assembly.Location });
            // Other comes first in the assembly and implements nothing, so getting AlivePlugin
            // back shows CreateService picks the class by the requested interface.
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "public class Other {} public class AlivePlugin : CyneRex.InterfacesLibrary.IWcfService { public bool IsAlive() { return true; } }");
            Assert.False(compiled.Errors.HasErrors);

            var plugin = ServiceModuleManager.Instance.CreateService<IWcfService>("AlivePlugin.dll", dir);
            Assert.Equal("AlivePlugin", plugin.GetType().Name);
            Assert.True(plugin.IsAlive());
            // No class implements IDisposable, which gives null, while a missing file throws.
            Assert.Null(ServiceModuleManager.Instance.CreateService<IDisposable>("AlivePlugin.dll", dir));
            Assert.ThrowsAny<Exception>(() => ServiceModuleManager.Instance.CreateService<IWcfService>("Missing.dll", dir));
        }
    }
}
