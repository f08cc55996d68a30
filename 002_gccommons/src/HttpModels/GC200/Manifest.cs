/*
 * Posting this model sends an empty JSON object to the manifest validation path.
 */
namespace gc_commons.HttpModels.GC200 {
	public class Manifest : PostableModel {
		protected override string PATH { get { return "/api/host/storage/validate/manifest.csv"; } }
		protected override string QUERY { get { return null; } }

	}
}
