// Stand-in for the NGenerics library: the directed graph (vertices, edges, breadth-first traversal, path
// search) and the tracking visitor that the C add-in's HeadersManager uses for include dependencies.
using System.Collections.Generic;
using System.Linq;
using NGenerics.Visitors;

namespace NGenerics.Visitors
{
    public interface IVisitor<T>
    {
        bool HasCompleted { get; }
        void Visit(T obj);
    }

    /// <summary>Records every visited object in visiting order.</summary>
    public class TrackingVisitor<T> : IVisitor<T>
    {
        public IList<T> TrackingList { get; } = new List<T>();
        public bool HasCompleted => false;
        public void Visit(T obj) => TrackingList.Add(obj);
    }
}

namespace NGenerics.DataStructures.General
{
    public class Vertex<T>
    {
        internal readonly List<Edge<T>> Incident = new List<Edge<T>>();
        internal readonly List<Edge<T>> Emanating = new List<Edge<T>>();

        public Vertex(T data, double weight)
        {
            Data = data;
        }

        public T Data { get; }

        /// <summary>Every edge that touches this vertex, in either direction.</summary>
        public IList<Edge<T>> IncidentEdges => Incident.AsReadOnly();

        /// <summary>The edges leaving this vertex.</summary>
        public IList<Edge<T>> EmanatingEdges => Emanating.AsReadOnly();

        public override string ToString() => Data?.ToString();
    }

    public class Edge<T>
    {
        public Edge(Vertex<T> fromVertex, Vertex<T> toVertex)
        {
            FromVertex = fromVertex; ToVertex = toVertex;
        }

        public Vertex<T> FromVertex { get; }
        public Vertex<T> ToVertex { get; }
    }

    public class Graph<T>
    {
        private readonly List<Vertex<T>> _vertices = new List<Vertex<T>>();
        private readonly List<Edge<T>> _edges = new List<Edge<T>>();

        /// <summary>Every graph here is directed: its callers pass true.</summary>
        public Graph(bool isDirected) { }

        public ICollection<Vertex<T>> Vertices => _vertices.AsReadOnly();

        public void AddVertex(Vertex<T> vertex) => _vertices.Add(vertex);

        public Vertex<T> GetVertex(T data) => _vertices.FirstOrDefault(v => Equals(v.Data, data));

        public bool RemoveVertex(T data)
        {
            var vertex = GetVertex(data);
            return vertex != null && RemoveVertex(vertex);
        }

        /// <summary>Removes the vertex with every edge that touches it.</summary>
        public bool RemoveVertex(Vertex<T> vertex)
        {
            if (!_vertices.Remove(vertex)) return false;
            foreach (var edge in vertex.Incident.ToList()) RemoveEdge(edge);
            return true;
        }

        public Edge<T> AddEdge(Vertex<T> from, Vertex<T> to)
        {
            var edge = new Edge<T>(from, to);
            _edges.Add(edge);
            from.Incident.Add(edge);
            from.Emanating.Add(edge);
            if (to != from) to.Incident.Add(edge);
            return edge;
        }

        /// <summary>The edge from one value to another, or null.</summary>
        public Edge<T> GetEdge(T from, T to) =>
            _edges.FirstOrDefault(e => Equals(e.FromVertex.Data, from) && Equals(e.ToVertex.Data, to));

        public bool RemoveEdge(Vertex<T> from, Vertex<T> to)
        {
            var edge = from == null || to == null ? null : GetEdge(from.Data, to.Data);
            return edge != null && RemoveEdge(edge);
        }

        public bool RemoveEdge(Edge<T> edge)
        {
            if (!_edges.Remove(edge)) return false;
            foreach (var v in new[] { edge.FromVertex, edge.ToVertex })
            {
                v.Incident.Remove(edge);
                v.Emanating.Remove(edge);
            }
            return true;
        }

        /// <summary>Visits the start vertex, then every vertex it reaches, nearest first, each once.</summary>
        public void BreadthFirstTraversal(IVisitor<Vertex<T>> visitor, Vertex<T> startVertex)
        {
            var seen = new HashSet<Vertex<T>> { startVertex };
            var queue = new Queue<Vertex<T>>();
            queue.Enqueue(startVertex);
            while (queue.Count > 0 && !visitor.HasCompleted)
            {
                var vertex = queue.Dequeue();
                visitor.Visit(vertex);
                foreach (var edge in vertex.Emanating)
                {
                    if (seen.Add(edge.ToVertex)) queue.Enqueue(edge.ToVertex);
                }
            }
        }

        /// <summary>True when the second vertex can be reached from the first along the edges.</summary>
        public bool HasPath(Vertex<T> from, Vertex<T> to)
        {
            var visitor = new TrackingVisitor<Vertex<T>>();
            BreadthFirstTraversal(visitor, from);
            return visitor.TrackingList.Contains(to);
        }
    }
}
