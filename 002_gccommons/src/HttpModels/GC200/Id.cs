/*
 * Identity of a GC200 unit; QUERY is added only by Get, since Post and Put send to the bare path,
 * and the nested unit object deserializes into Unit.
 */
namespace gc_commons.HttpModels.GC200 {
	public class Id : PostableModel {
		protected override string PATH { get { return "/api/host/id"; } }
		protected override string QUERY { get { return "?expand=2"; } }

		public string MACaddress { get; set; }
		public string make { get; set; }
		public string model { get; set; }
		public string host { get; set; }
		public string line { get; set; }
		public string firmware { get; set; }
		public string board { get; set; }
		public Unit unit { get; set; }
	}
}
