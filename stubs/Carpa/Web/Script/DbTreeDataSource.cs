// Stand-in for Carpa's DbTreeDataSource: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Data;

namespace Carpa.Web.Script
{
    /// <summary>
    /// A tree built from table rows linked by a value field and a parent field; the source itself
    /// is the root, and its children are the rows whose parent equals the root value.
    /// </summary>
    [Serializable]
    public class DbTreeDataSource : ITreeNode
    {
        private readonly List<ITreeNode> childNodes = new List<ITreeNode>();

        public DbTreeDataSource(DataTable table, string textField, string valueField, string parentField, object rootValue)
        {
            Value = rootValue;
            AddChildren(table, textField, valueField, parentField, new HashSet<string>());
        }

        private DbTreeDataSource(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }

        public object Value { get; private set; }

        public IList<ITreeNode> ChildNodes
        {
            get { return childNodes; }
        }

        private void AddChildren(DataTable table, string textField, string valueField, string parentField, HashSet<string> seen)
        {
            string parent = Convert.ToString(Value);
            foreach (DataRow row in table.Rows)
            {
                string value = Convert.ToString(row[valueField]);
                if (Convert.ToString(row[parentField]) == parent && seen.Add(value))
                {
                    var node = new DbTreeDataSource(Convert.ToString(row[textField]), row[valueField]);
                    node.AddChildren(table, textField, valueField, parentField, seen);
                    childNodes.Add(node);
                }
            }
        }
    }
}
