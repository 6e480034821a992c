/*
 * Holds a layer's nodes by key and disposes all of them when the layer is disposed; a node removed
 * by key is disposed too.
 */
using System.Collections.Generic;

namespace TrustYourDoctor.Core.ALS
{

    public class Layer
    {
        private Dictionary<string, Node> nodes;
        private Node initialNode;

        public Layer()
        {
            nodes = new Dictionary<string, Node>();
        }

        public void Dispose()
        {
            foreach (Node node in nodes.Values)
            {
                node.Dispose();
            }
            nodes = null;
            initialNode = null;
        }

        /// <summary>
        /// TryAdd returns false and keeps the existing node when the key is taken, unlike
        /// ALSManager.AddLayer, which throws.
        /// </summary>
        public bool AddNode(string nodeKey, Node node)
        {
            return nodes.TryAdd(nodeKey, node);
        }

        public bool GetNode(string nodeKey, out Node node)
        {
            return nodes.TryGetValue(nodeKey, out node);
        }

        public bool RemoveNode(string nodeKey)
        {
            if (nodes.Remove(nodeKey, out Node node))
            {
                node.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the reference only; the node does not have to be one added through AddNode.
        /// </summary>
        public void SetAsInitialNode(Node node)
        {
            initialNode = node;
        }
    }
}
