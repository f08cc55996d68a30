/*
 * Posts an IR code to a Flex unit: the public properties form the JSON body, and the path names
 * the IR port, port 1 unless setIrPort is called before Post.
 */
namespace gc_commons.HttpModels.Flex
{
    public class Code : PostableModel
    {
        protected override string PATH { get { return path; } }
        protected override string QUERY { get { return null; } }

        
        public int frequency { get; set; }
        public string irCode { get; set; }
        public string preamble { get; set; }
        public int repeat { get; set; }

        public void setIrPort(int irport)
        {
            path="/api/v1/irports/" + irport + "/sendir";
        }
        private string path = "/api/v1/irports/1/sendir";
        
    }
    
}
