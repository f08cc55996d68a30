namespace gc_commons.HttpModels.GC200 {
	class Format : PostableModel {
		// Formatting can take upwards of 18 seconds so give it 20 seconds
		protected override int Timeout { get { return 20000; } }

		/// <summary>
		/// There are no public properties here, so the posted body is an empty JSON object.
		/// </summary>
		protected override string PATH { get { return "/api/host/storage/format/"; } }
		protected override string QUERY { get { return null; } }
	}
}
