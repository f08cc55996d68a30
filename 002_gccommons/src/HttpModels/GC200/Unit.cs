/*
 * Read with Get to fill SN and address; also filled as GC200 Id's nested unit.
 */
namespace gc_commons.HttpModels.GC200 {
	public class Unit : GettableModel {
		protected override string PATH { get { return "/api/host/id/unit"; } }
		protected override string QUERY { get { return null; } }

		public string SN { get; set; }
		public string address { get; set; }
	}
}
