using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Core.DataTypes;

namespace Modules.Board {
    /// <summary>
    /// Represents a node in a graph, it has connections with other nodes.
    /// </summary>
    internal class GraphNode {
        /// <summary>
        /// Duplicates are never stored, because AddLink checks Contains first; the capacity of 8
        /// fits the eight neighbours of a square.
        /// </summary>
        private List<SquareId> links = new List<SquareId>(8);
        private List<SquareId> noDiagonalLinks = new List<SquareId>(4);
        
        public GraphNode() {}

        public GraphNode(SquareId link) {
            AddLink(link);
        }

        public GraphNode(List<SquareId> linkList) {
            AddLinks(linkList);
        }

        /// <summary>
        /// A fresh read-only wrapper is built on each access, so callers see later AddLink calls
        /// but cannot change the list.
        /// </summary>
        public ReadOnlyCollection<SquareId> Links => new ReadOnlyCollection<SquareId>(links);

        public ReadOnlyCollection<SquareId> NoDiagonalLinks => new ReadOnlyCollection<SquareId>(noDiagonalLinks);

        /// <summary>
        /// Add a graphnode to this node's links.
        /// </summary>
        /// <param name="link">Id of linkable square</param>
        public void AddLink(SquareId link) {
            if (!links.Contains(link)) {
                links.Add(link);
            }
        }

        /// <summary>
        /// Add multiples graph nodes to this node's links.
        /// </summary>
        /// <param name="linkList">List of SquareIds to be linked</param>
        public void AddLinks(List<SquareId> linkList) {
            foreach (SquareId link in linkList) {
                AddLink(link);
            }
        }

        /// <summary>
        /// This method computes the links of this node, without the diagonal links.
        /// Note that these non-diagonal links differs from the "cross" links, which we define as the node directly under, above, on the left and on the right of this node
        /// </summary>
        /// <param name="id">Id of this node</param>
        public void FilterNonDiagonalLinks(SquareId id) {
            // Only the four corner offsets are removed, so any link that is not one of these
            // corners survives the filter.
            List<SquareId> diagonals = new List<SquareId> {
                new SquareId(id.x - 1, id.y-1),
                new SquareId(id.x - 1, id.y+1),
                new SquareId(id.x + 1, id.y-1),
                new SquareId(id.x + 1, id.y+1)
            };

            // This recomputes from links, so it has to be called again after links are added, or
            // noDiagonalLinks goes stale.
            noDiagonalLinks = links.Where(l => !diagonals.Contains(l)).ToList();
        }
    }
}
