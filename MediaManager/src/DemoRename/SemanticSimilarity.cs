namespace DemoRename
{
    public class SemanticSimilarity
    {
        public SemanticSimilarity()
        {
        }
    }

    /// <summary>
    /// GetSimilarity has the same signature as the Similarity delegate, so it can be passed as one.
    /// </summary>
    interface ISimilarity
    {
        float GetSimilarity(string string1, string string2);
    }

    /// <summary>
    /// Calculate similarity
    /// </summary>
    /// <param name="s1">string 1</param>
    /// <param name="s2">string 2</param>
    /// <returns>similarity</returns>
    public delegate float Similarity(string s1, string s2);
}
