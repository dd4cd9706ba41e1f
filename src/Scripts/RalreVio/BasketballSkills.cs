/*
 * Declares an empty skills type that has only a parameterless constructor.
 */
using UnityEngine;

namespace RalreVio
{
public class BasketballSkills
{
    public BasketballSkills()
	{
		
	}
}

}
