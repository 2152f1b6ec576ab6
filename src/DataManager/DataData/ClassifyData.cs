/*
 * Declares ClassifyData, an ObjectData type that adds no members.
 */
using Newtonsoft.Json;

public class ClassifyData:ObjectData
{
    public ClassifyData()
    {
    }
}
