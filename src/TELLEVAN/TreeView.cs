/*
 * A WinForms tree that rebuilds its nodes whenever DataSource is set. A first pass makes one node
 * per row, keyed by the text of the ID column. A second pass hangs each node under the node whose
 * ID equals its row's parent column, or at the root when no such node exists. The column-name
 * properties are read at that moment, so they must be set before DataSource.
 */
using System.Collections;
using System.Data;

namespace TELLEVAN.Windows.Forms
{
    public enum NodeSelectedMode
    {
        SUBNODE
    }

    public class TreeNode : System.Windows.Forms.TreeNode
    {
        public string NodeID;
    }

    /// <summary>
    /// 按 DataSource（DataTable）的节点编号、上级编号、节点文字列生成节点的树
    /// </summary>
    public class TreeView : System.Windows.Forms.TreeView
    {
        private DataTable dataSource;

        public string NodeIDColName { get; set; }
        public string ParentNodeIDColName { get; set; }
        public string NodeTextColName { get; set; }
        public string NodeDataColName { get; set; }
        public string NodeIndexColName { get; set; }
        public string NodeMemoColName { get; set; }
        public string NodeSerialColName { get; set; }
        public string NodeTypeColName { get; set; }
        public string SortColName { get; set; }
        public NodeSelectedMode SelectedMode { get; set; }

        public DataTable DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;
                // Nodes are cleared before the null check, so setting null leaves an empty tree.
                Nodes.Clear();
                if (value == null)
                {
                    return;
                }
                // Making every node before linking any lets a child row come before its parent row
                // in the table.
                Hashtable nodes = new Hashtable();
                foreach (DataRow row in value.Rows)
                {
                    TreeNode node = new TreeNode();
                    node.NodeID = row[NodeIDColName].ToString();
                    node.Text = row[NodeTextColName].ToString();
                    nodes[node.NodeID] = node;
                }
                foreach (DataRow row in value.Rows)
                {
                    TreeNode node = (TreeNode)nodes[row[NodeIDColName].ToString()];
                    // A DBNull parent gives an empty string, which finds no node unless some row's
                    // ID is itself empty; such rows become roots.
                    TreeNode parent = (TreeNode)nodes[row[ParentNodeIDColName].ToString()];
                    // A row that names itself as parent is placed at the root rather than under
                    // itself.
                    if (parent == null || parent == node)
                    {
                        Nodes.Add(node);
                    }
                    else
                    {
                        parent.Nodes.Add(node);
                    }
                }
                ExpandAll();
            }
        }
    }
}
