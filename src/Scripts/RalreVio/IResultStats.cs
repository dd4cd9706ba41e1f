/*
 * Result stats that can be written to a SimpleJSON object and read back from one.
 */
using SimpleJSON;

namespace RalreVio
{
public interface IResultStats
{
	JSONClass serialize();
	void deserialize(JSONClass obj);
}

}
