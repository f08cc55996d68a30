/*
 * Posting sends an empty JSON object to a GC200 unit's reset path.
 */
namespace gc_commons.HttpModels.GC200
{
	class Reset : PostableModel {
		protected override string PATH { get { return "/api/host/reset/"; } }
		protected override string QUERY { get { return null; } }
	}
}
