/*
 * Keeps a process-wide record of which files include which, plus the type and macro names each
 * file defines, so callers can find what a file sees through its includes and which files need
 * reparsing after a change. Two directed graphs mirror each other: one points from a file to each
 * file it includes, the other from an included file back to each includer, and AddDependency and
 * RemoveDirectDependencies update both. Vertices carry dirty and resolved flags; MarkDirty spreads
 * dirtiness up to every includer, while UnMarkDirty clears it down through every dependency.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using ICSharpCode.SharpDevelop;
using IXVEVO.Utt.Common.Extensions;
using IXVEVO.Utt.Logger;

using NGenerics.DataStructures.General;
using NGenerics.Visitors;

namespace IXVEVO.LR.Vugen.FrontEnd.CoreAddins.VuGenCBinding.Parser
{
	internal class HeadersManager
	{

		/// <summary>
		/// Edges run from a file to each file it includes; vertices are DependencyVertex objects
		/// keyed by path, and the flags IsDirty and IsResolved read live here.
		/// </summary>
		private readonly Graph<string> _dependencyGraph;
		/// <summary>
		/// Same paths with every edge reversed, from an included file to each includer; all
		/// ancestor lookups read this graph.
		/// </summary>
		private readonly Graph<string> _invertDependencyGraph;

		/// <summary>
		/// Names recorded per file path by SetDefinedTypes and SetMacros, with duplicates dropped
		/// on entry.
		/// </summary>
		private readonly IDictionary<string, Collection<string>> _fileTypes;
		private readonly IDictionary<string, Collection<string>> _fileMacros;

		/// <summary>
		/// Compared exactly, so a file ending in ".C" counts as a header.
		/// </summary>
		private static readonly string[] CodeFileExtansion = new []
		{
			".c",
			".tux"
		};

		/// <summary>
		/// Built by FillPredefinedTypes in the constructor and replaced whole on each later call.
		/// </summary>
		private List<string> _predefinedTypes;

		private static readonly HeadersManager _instance = new HeadersManager();
		/// <summary>
		/// The instance is created once, when the class is first used.
		/// </summary>
		internal static HeadersManager Instance
		{
			get {
				return _instance;
			}
		}

		public List<string> PredefinedTypes
		{
			get {
				return _predefinedTypes;
			}
		}

		#region Constructors

		private HeadersManager()
		{

			_fileTypes = new Dictionary<string, Collection<string>>();
			_fileMacros = new Dictionary<string, Collection<string>>();

			_dependencyGraph = new Graph<string>(true);
			_invertDependencyGraph = new Graph<string>(true);

			FillPredefinedTypes();
		}

		#endregion

		#region Aux methods

		/// <summary>
		/// Adds one from-to edge, creating missing vertices, and does nothing if that edge is
		/// already present. An existing to-from edge is removed first, so two files never point at
		/// each other directly: adding a to b after b to a leaves only a to b.
		/// </summary>
		private static void AddEdge(Graph<string> graph, string from, string to)
		{
			lock (graph) {

				if (graph.GetEdge(from, to) != null) {
					return;
				}

				var toVertex = graph.GetVertex(to) as DependencyVertex;
				var fromVertex = graph.GetVertex(from) as DependencyVertex;

				if (graph.GetEdge(to, from) != null) {
					graph.RemoveEdge(toVertex, fromVertex);
				}

				if (fromVertex == null) {
					fromVertex = new DependencyVertex(from);
					graph.AddVertex(fromVertex);
				}

				if (toVertex == null) {
					toVertex = new DependencyVertex(to);
					graph.AddVertex(toVertex);
				}

				graph.AddEdge(fromVertex, toVertex);
			}
		}

		/// <summary>
		/// Removes every outgoing edge of the file but keeps its vertex; a missing vertex or no
		/// edges is a no-op.
		/// </summary>
		private static void RemoveEmanatingEdges(Graph<string> graph, string filePath) {

			lock (graph) {

				var vertex = graph.GetVertex(filePath);

				if (vertex == null || vertex.EmanatingEdges == null || vertex.EmanatingEdges.Count == 0) {
					return;
				}

				// Copied first because removing edges changes the collection being read.
				var edgesToRemove = vertex.EmanatingEdges.ToList();

				foreach (var edge in edgesToRemove) {
					graph.RemoveEdge(edge);
				}
			}

		}

		/// <summary>
		/// Removes only the edges that end at the file and keeps its vertex and outgoing edges. In
		/// the inverted graph these run from the file's includes back to it, so together with
		/// RemoveEmanatingEdges on the include graph this undoes the file's own include list in
		/// both graphs.
		/// </summary>
		private static void RemoveIncidentEdges(Graph<string> graph, string filePath) {

			lock (graph) {

				var fileVertex = graph.GetVertex(filePath);

				if (fileVertex == null || fileVertex.IncidentEdges == null || fileVertex.IncidentEdges.Count == 0) {
					return;
				}

				var edgesToRemove = new List<Edge<string>>();

				foreach (var edge in fileVertex.IncidentEdges.Where(edge => edge.ToVertex == fileVertex)) {
					edgesToRemove.Add(edge);
				}

				foreach (var edge in edgesToRemove) {
					graph.RemoveEdge(edge);
				}
			}
		}

		/// <summary>
		/// Drops every header that no .c or .tux file reaches as an ancestor; code files always
		/// stay. Ancestry is always read from the inverted graph whichever graph is passed, so both
		/// graphs are pruned by the same test.
		/// </summary>
		private void RemoveUnusedVertexes(Graph<string> graph) {

			lock (graph) {

				// Collected into a list before removal so the vertex collection is not changed
				// while it is filtered.
				var verticesToDelete = graph.Vertices.Where(vertex => !HaveCodeAnchestor(vertex) && IsHeader(vertex)).ToList();

				foreach (var vertex in verticesToDelete) {
					graph.RemoveVertex(vertex);
				}
			}
		}

		/// <summary>
		/// True as soon as any direct or indirect includer has a .c or .tux extension; an empty
		/// extension never matches.
		/// </summary>
		private bool HaveCodeAnchestor(Vertex<string> vertex)
		{
			var anchestors = GetAllAnchestors(vertex.Data);

			foreach (var anchestor in anchestors) {
				var anchestorExt = Path.GetExtension(anchestor.Data);
				if (!String.IsNullOrEmpty(anchestorExt) && CodeFileExtansion.Contains(anchestorExt)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Decides by the file's own extension: any file that is not a .c or .tux file is a header.
		/// </summary>
		private bool IsHeader(Vertex<string> vertex)
		{
			var ext = Path.GetExtension(vertex.Data);

			// GetExtension gives null only for a null path; a file with no extension gets an empty
			// string and so counts as a header.
			if (ext == null) {
				return false;
			}

			if (!CodeFileExtansion.Contains(ext)) {
				return true;
			}

			return false;
		}

		#endregion

		/// <summary>
		/// Recursive walk that skips files already found, so a file reached by several routes, or
		/// through an include cycle, appears once.
		/// </summary>
		private void AuxGetAllAnchestors(string filePath, IList<DependencyVertex> anchestors)
		{
			// Only includers not yet found are added and then recursed into; for a.c including b.h
			// including c.h, asking about c.h yields b.h then a.c.
			var directAnchestors = GetDirectAnchestors(filePath).Where(anchestor => !anchestors.Contains(anchestor)).ToList();
			anchestors.AddRange(directAnchestors);

			foreach (DependencyVertex directAnchestor in directAnchestors) {
				AuxGetAllAnchestors(directAnchestor.Data, anchestors);
			}
		}

		/// <summary>
		/// Every file reachable from the given one in the include graph, in breadth-first order,
		/// without the file itself; an unknown file gives an empty list.
		/// </summary>
		private IEnumerable<DependencyVertex> GetAllDependencies(string filePath)
		{
			IList<DependencyVertex> dependencies = new List<DependencyVertex>();

			lock (_dependencyGraph) {
				var vertex = _dependencyGraph.GetVertex(filePath);

				if (vertex != null) {
					var visitor = new TrackingVisitor<Vertex<string>>();

					_dependencyGraph.BreadthFirstTraversal(visitor, vertex);

					// The traversal records the start vertex first, so dropping index 0 leaves
					// only its dependencies.
					visitor.TrackingList.RemoveAt(0);

					dependencies.AddRange(visitor.TrackingList.Select(trackedVertex => (DependencyVertex)trackedVertex));
				}
			}

			return dependencies;
		}

		#region Public methods

		/// <summary>
		/// A self-include is ignored; otherwise both graphs get the matching edge so they stay
		/// mirrors, and repeated calls add nothing.
		/// </summary>
		public void AddDependency(string filePath, string includeFilePath)
		{
			if (filePath.Equals(includeFilePath)) {
				return;
			}

			AddEdge(_dependencyGraph, filePath, includeFilePath);
			AddEdge(_invertDependencyGraph, includeFilePath, filePath);
		}

		/// <summary>
		/// Forgets the file's own include list in both graphs while keeping the file, its includers
		/// and its vertices, ready for the includes to be added again.
		/// </summary>
		public void RemoveDirectDependencies(string filePath)
		{
			RemoveEmanatingEdges(_dependencyGraph, filePath);
			RemoveIncidentEdges(_invertDependencyGraph, filePath);
		}

		/// <summary>
		/// Run after include lists change, so that headers no code file still reaches leave both
		/// graphs.
		/// </summary>
		public void RemoveUnusedDependencies()
		{
			RemoveUnusedVertexes(_dependencyGraph);
			RemoveUnusedVertexes(_invertDependencyGraph);
		}

		/// <summary>
		/// Files that include the given one directly, read from the inverted graph; an unknown file
		/// gives an empty list. The vertices returned belong to the inverted graph, so their flags
		/// are not the ones IsDirty reads.
		/// </summary>
		public IList<DependencyVertex> GetDirectAnchestors(string filePath)
		{
			IList<DependencyVertex> anchestors = new List<DependencyVertex>();

			lock (_invertDependencyGraph) {
				var vertex = _invertDependencyGraph.GetVertex(filePath);

				if (vertex != null) {
					anchestors.AddRange(vertex.EmanatingEdges.Select(edge => (DependencyVertex)edge.ToVertex));
				}
			}

			return anchestors;
		}

		/// <summary>
		/// Direct and indirect includers, each listed once, in depth-first order.
		/// </summary>
		public IList<DependencyVertex> GetAllAnchestors(string filePath)
		{
			IList<DependencyVertex> anchestors = new List<DependencyVertex>();

			AuxGetAllAnchestors(filePath, anchestors);

			return anchestors;
		}

		/// <summary>
		/// Marks the file resolved if the include graph has it, then replaces its type list with
		/// the given names minus duplicates; the list is kept even for a file not in the graph, and
		/// types must not be null.
		/// </summary>
		public void SetDefinedTypes(string filePath, IEnumerable<string> types)
		{
			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex != null) {
				vertex.Resolved = true;
			}

			// The collection is reused, not replaced, so a list already returned by
			// GetIncludeFileTypes shows the new contents.
			if (!_fileTypes.ContainsKey(filePath)) {
				_fileTypes.Add(filePath, new Collection<string>());
			}

			_fileTypes[filePath].Clear();

			foreach (string type in types) {
				if (!_fileTypes[filePath].Contains(type)) {
					_fileTypes[filePath].Add(type);
				}
			}

		}

		/// <summary>
		/// Same steps as SetDefinedTypes, applied to macro names.
		/// </summary>
		public void SetMacros(string filePath, IEnumerable<string> macros)
		{

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex != null) {
				vertex.Resolved = true;
			}

			if (!_fileMacros.ContainsKey(filePath)) {
				_fileMacros.Add(filePath, new Collection<string>());
			}

			_fileMacros[filePath].Clear();

			foreach (string macro in macros) {
				if (!_fileMacros[filePath].Contains(macro)) {
					_fileMacros[filePath].Add(macro);
				}
			}

		}

		/// <summary>
		/// Keeps the file's entry and only empties it; an unknown path is ignored.
		/// </summary>
		public void ClearDefinedTypes(string filePath)
		{
			if (_fileTypes.ContainsKey(filePath)) {
				_fileTypes[filePath].Clear();
			}

		}

		public void ClearMacros(string filePath)
		{

			if (_fileMacros.ContainsKey(filePath)) {
				_fileMacros[filePath].Clear();
			}

		}

		/// <summary>
		/// Returns the stored collection itself when present, so writes to it change the stored
		/// list; otherwise a new empty list.
		/// </summary>
		public IList<string> GetIncludeFileTypes(string filePath)
		{
			IList<string> types = new List<string>();

			if (_fileTypes.ContainsKey(filePath)) {
				types = _fileTypes[filePath];
			}

			return types;
		}

		/// <summary>
		/// Gathers types only from files this one includes directly, not from deeper files or the
		/// file itself: for a.c including b.h including c.h, a.c gets b.h's types only. Names
		/// shared by several headers are kept more than once.
		/// </summary>
		public IList<string> GetIncludedTypes(string filePath)
		{
			IList<string> types = new List<string>();

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex == null) {
				return types;
			}

			var filesPath = vertex.EmanatingEdges.Select(edge => edge.ToVertex.Data).ToList();

			foreach (string path in filesPath) {
				
				if (_fileTypes.ContainsKey(path)) {
					types.AddRange(_fileTypes[path]);
				}

			}

			return types;
		}

		/// <summary>
		/// Same as GetIncludedTypes, but for macros.
		/// </summary>
		public IList<string> GetIncludedMacros(string filePath)
		{
			IList<string> macros = new List<string>();

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex == null) {
				return macros;
			}

			var filesPath = vertex.EmanatingEdges.Select(edge => edge.ToVertex.Data).ToList();

			foreach (string path in filesPath) {

				if (_fileMacros.ContainsKey(path)) {
					macros.AddRange(_fileMacros[path]);
				}

			}

			return macros;
		}

		/// <summary>
		/// True when the include file is reachable through any number of includes, not only
		/// directly; false if either path is unknown.
		/// </summary>
		public bool ContainsDependency(string filePath, string includeFilePath)
		{
			bool dependency;

			lock (_dependencyGraph) {
				var fileVertex = _dependencyGraph.GetVertex(filePath);
				var includeVertex = _dependencyGraph.GetVertex(includeFilePath);

				if (fileVertex == null || includeVertex == null) {
					return false;
				}
				dependency = _dependencyGraph.HasPath(fileVertex, includeVertex);
			}

			return dependency;
		}

		/// <summary>
		/// Only the include graph is checked.
		/// </summary>
		public bool DoesExist(string filePath)
		{

			Vertex<string> vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath);
			}

			if (vertex != null) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Marks the file and every direct or indirect includer dirty so they are reparsed.
		/// </summary>
		public void MarkDirty(string filePath)
		{
			var anchestors = GetAllAnchestors(filePath);

			// Ancestors come from the inverted graph, so each is looked up again by path in the
			// include graph to set the flag IsDirty reads.
			foreach (DependencyVertex anchestor in anchestors) {
				((DependencyVertex)_dependencyGraph.GetVertex(anchestor.Data)).IsDirty = true;
			}

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex != null) {
				vertex.IsDirty = true;
			}
		}

		/// <summary>
		/// Clears the flag on the file and everything it includes at any depth; its includers keep
		/// theirs.
		/// </summary>
		public void UnMarkDirty(string filePath)
		{
			var dependencies = GetAllDependencies(filePath);

			foreach (DependencyVertex dependency in dependencies) {
				dependency.IsDirty = false;
			}

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex != null) {
				vertex.IsDirty = false;
			}
		}

		/// <summary>
		/// An unknown file counts as clean.
		/// </summary>
		public bool IsDirty(string filePath)
		{

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			return vertex != null && vertex.IsDirty;
		}

		/// <summary>
		/// Set by SetDefinedTypes or SetMacros; an unknown file counts as unresolved.
		/// </summary>
		public bool IsResolved(string filePath)
		{

			DependencyVertex vertex;

			lock (_dependencyGraph) {
				vertex = _dependencyGraph.GetVertex(filePath) as DependencyVertex;
			}

			if (vertex == null) {
				return false;
			}

			return vertex.Resolved;
		}

		/// <summary>
		/// Macros recorded for the file are left in place.
		/// </summary>
		public void RemoveFile(string filePath)
		{
			lock (_dependencyGraph) {
				_dependencyGraph.RemoveVertex(filePath);
			}
			lock (_invertDependencyGraph) {
				_invertDependencyGraph.RemoveVertex(filePath);
			}

			// Without the entry, GetIncludeFileTypes returns a fresh empty list for this path.
			if (_fileTypes.ContainsKey(filePath)) {
				_fileTypes.Remove(filePath);
			}
		}

		/// <summary>
		/// True if anything the file includes, at any depth, is dirty; the file's own flag is not
		/// checked.
		/// </summary>
		public bool HasDirtyDependency(string filePath)
		{
			var dependencies = GetAllDependencies(filePath);

			return dependencies.Any(dependency => dependency.IsDirty);
		}

		/// <summary>
		/// Paths of all direct and indirect includes in breadth-first order, without the file
		/// itself.
		/// </summary>
		public IList<string> GetAllDependencyFiles(string filePath)
		{
			var dependencies = GetAllDependencies(filePath);

			return dependencies.Select(dependencyVertex => dependencyVertex.Data).ToList();
		}

		#endregion

		#region Initialize

		/// <summary>
		/// Builds a new list each time, so a reference taken earlier from PredefinedTypes keeps the
		/// old list and anything added to it.
		/// </summary>
		public void FillPredefinedTypes()
		{
			_predefinedTypes = new List<string> {
				"__int8",
				"__int16",
				"__int32",
				"__int64",
				"__inline",
				"wchar_t",
				"size_t",
				"ptrdiff_t",
				"__nullterminated",
				"__possibly_notnullterminated",
				"LPCSTR",
				"LPSTR",
				"WINAPI",
				"WORD",
				"DWORD",
				"VOID",
				"LPVOID",
				"NEAR",
				"FAR",
				"CDECL",
				"WINAPIV",
				"Fbfr"
			};
		}

		#endregion
	}
}
