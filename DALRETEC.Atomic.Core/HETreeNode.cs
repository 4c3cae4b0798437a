/*
 * A node of a labelled tree: each node holds a text and a list of child nodes, which can start
 * empty or be given as a list or an array.
 */
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Core
{
    public class HETreeNode
    {
        public string text { get; set; }
        public List<HETreeNode> nodes { get; set; }

        public HETreeNode(string text)
        {
            this.text = text;
            this.nodes = new List<HETreeNode>();
        }

        public HETreeNode(string text, List<HETreeNode> nodes)
        {
            this.text = text;
            // The caller's list is stored as is, so later changes the caller makes to that list
            // show up in this node's children.
            this.nodes = nodes;
        }

        public HETreeNode(string text, HETreeNode[] nodes)
        {
            this.text = text;
            // ToList copies the array into a new list, so later changes to the array do not reach
            // the node; a null array makes ToList throw ArgumentNullException.
            this.nodes = nodes.ToList();
        }
    }
}
