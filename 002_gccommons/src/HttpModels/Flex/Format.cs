/*
 * Posting this model sends an empty JSON object to a Flex unit's disk format path.
 */
namespace gc_commons.HttpModels.Flex
{
    class Format : PostableModel
    {
        protected override string PATH { get { return "/api/v1/disk/format/"; } }
        protected override string QUERY { get { return null; } }
    }
}
