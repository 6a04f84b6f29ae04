// Stand-in for the Revit API (the host program, which is not to be had here): the shared
// parameter file is read for real from the file the application points at; category sets,
// bindings and the document's binding map keep what they are given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CategorySet : APIObjectList<Category>
    {
        public bool Contains(Category category) => Items.Any(c => c.Id == category.Id);

        public new bool Insert(Category category)
        {
            if (Contains(category))
            {
                return false;
            }

            Items.Add(category);
            return true;
        }
    }

    public abstract class Binding : APIObject
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories)
        {
            Categories = categories;
        }

        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories)
        {
        }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories)
        {
        }
    }

    /// <summary>
    /// The element of a shared parameter that the document binds, with its definition as bound.
    /// </summary>
    public class SharedParameterElement : ParameterElement
    {
        /// <summary>
        /// Only shared parameters inserted into this document's binding map are found here. The
        /// element made for each is never added to the document, so its Id stays invalid. In Revit,
        /// a shared parameter element is an element of the document with its own id.
        /// </summary>
        public static SharedParameterElement Lookup(Document document, Guid guidValue) => document.ParameterBindings.LookupShared(guidValue);
    }

    /// <summary>
    /// The document's parameter bindings, by definition; the group each went into is kept too.
    /// </summary>
    public class BindingMap : IEnumerable<KeyValuePair<Definition, Binding>>
    {
        private readonly Dictionary<Definition, (Binding Binding, ForgeTypeId Group)> _Bindings = new Dictionary<Definition, (Binding, ForgeTypeId)>();
        private readonly Dictionary<Guid, SharedParameterElement> _SharedParameters = new Dictionary<Guid, SharedParameterElement>();

        public int Size => _Bindings.Count;

        public bool IsEmpty => _Bindings.Count == 0;

        private Definition Find(Definition key) => _Bindings.Keys.FirstOrDefault(d => d == key || d.Name == key.Name);

        public bool Contains(Definition key) => Find(key) != null;

        public bool Insert(Definition key, Binding item) => Insert(key, item, GroupTypeId.Data);

        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            if (Contains(key))
            {
                return false;
            }

            _Bindings[key] = (item, groupTypeId);
            if (key is ExternalDefinition shared)
            {
                _SharedParameters[shared.GUID] = new SharedParameterElement { Definition = new InternalDefinition(key.Name) };
            }

            return true;
        }

        internal SharedParameterElement LookupShared(Guid guid) => _SharedParameters.TryGetValue(guid, out var element) ? element : null;

        public bool ReInsert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            var existing = Find(key);
            if (existing == null)
            {
                return false;
            }

            _Bindings[existing] = (item, groupTypeId);
            return true;
        }

        public Binding get_Item(Definition key)
        {
            var existing = Find(key);
            return existing == null ? null : _Bindings[existing].Binding;
        }

        public ForgeTypeId GetGroup(Definition key)
        {
            var existing = Find(key);
            return existing == null ? null : _Bindings[existing].Group;
        }

        public IEnumerator<KeyValuePair<Definition, Binding>> GetEnumerator() =>
            _Bindings.Select(b => new KeyValuePair<Definition, Binding>(b.Key, b.Value.Binding)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A shared parameter file, read from Revit's tab-separated format (*META, *GROUP and *PARAM
    /// sections).
    /// </summary>
    public class DefinitionFile
    {
        public DefinitionFile(string fileName)
        {
            Filename = fileName;
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(fileName))
            {
                var fields = line.Split('\t');
                switch (fields[0])
                {
                    case "GROUP":
                        var group = new DefinitionGroup(fields[2]);
                        groups[fields[1]] = group;
                        Groups.Append(group);
                        break;
                    case "PARAM":
                        // Only the GUID, name, data type, group, visible and description columns
                        // are read. The data category and user-modifiable columns of Revit's
                        // shared parameter format are ignored.
                        groups[fields[5]].Definitions.Append(new ExternalDefinition(fields[2])
                        {
                            GUID = Guid.Parse(fields[1]),
                            DataType = fields[3],
                            Visible = fields.Length <= 6 || fields[6] != "0",
                            Description = fields.Length > 7 ? fields[7] : string.Empty
                        });
                        break;
                }
            }
        }

        public string Filename { get; }

        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public class DefinitionGroup
    {
        public DefinitionGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Definitions Definitions { get; } = new Definitions();
    }
}
