/*
 * Keeps named variables in a BindingList, so controls bound to DataSource see additions and
 * removals, and saves the list to or loads it from an XML file. AddVariable and RemoveVariable
 * change the list, while the indexer, Keys and the enumerator read it by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyneRex.InterfacesLibrary.ProjectModel.Collections;
using CyneRex.InterfacesLibrary.ProjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using System.Collections;

namespace Global.Fake
{
    [Serializable]
    public class FakeLocalVariables : MarshalByRefObject, ILocalVariables
    {
        private BindingList<FakeLocalVariable> _list = new BindingList<FakeLocalVariable>();

        public ILocalVariable this[string variableName]
        {
            get
            {
                // First throws InvalidOperationException when no variable has that name; with
                // duplicate names, the earliest added one is returned, and matching is exact and
                // case-sensitive.
                return _list.First(q => q.Name == variableName);
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                // Returns a copied list, so later changes to the collection do not alter keys
                // already read.
                return _list.Select(o => o.Name).ToList();
            }
        }

        /// <summary>
        /// No check for an existing name, so two calls with one name leave two entries; new entries
        /// start in the Summary group.
        /// </summary>
        public FakeLocalVariable AddVariable(string variableName)
        {
            var variable = new FakeLocalVariable()
            {
                Name = variableName,
                Group = CyneRex.InterfacesLibrary.ProjectModel.Enums.VariableGroupTypeV4.Summary
            };
            _list.Add(variable);
            return variable;
        }

        public void RemoveVariable(string variableName)
        {
            // Every entry with that name is removed; they are copied to an array first so the list
            // is not changed while being enumerated.
            var removalList = _list.Where(q => q.Name == variableName).ToArray();
            foreach (var item in removalList)
                _list.Remove(item);
        }

        public BindingList<FakeLocalVariable> DataSource
        {
            get
            {
                return _list;
            }
        }

        public void SaveVariables(string path)
        {
            XmlSerializer serializer = new XmlSerializer(_list.GetType());

            using (StringWriter writer = new StringWriter())
            {
                // The whole list is written as XML and replaces any existing file at path.
                serializer.Serialize(writer, _list);
                File.WriteAllText(path, writer.ToString());
            }
        }

        public void LoadVariables(string path)
        {
            XmlSerializer serializer = new XmlSerializer(_list.GetType());
            using (StringReader reader = new StringReader(File.ReadAllText(path)))
            {
                // Refills the same list object, so anything bound to DataSource sees the loaded
                // variables.
                var loaded = (BindingList<FakeLocalVariable>)serializer.Deserialize(reader);
                _list.Clear();
                foreach (var item in loaded)
                    _list.Add(item);
            }
        }

        public IEnumerator<KeyValuePair<string, ILocalVariable>> GetEnumerator()
        {
            // Yields one pair per entry, so duplicate names give duplicate keys.
            return _list.Select(o => new KeyValuePair<string, ILocalVariable>(o.Name, o)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
