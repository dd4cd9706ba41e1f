/*
 * Fills one leaderboard row from a JSON ranking entry and keeps the entry's game name, so callers
 * can read it back through Game.
 */
using UnityEngine;
using SimpleJSON;

using RalreVio;

public class GWPlayerRankingGrid : MonoBehaviour 
{
	//Grid UI Objects
	[SerializeField]
	private UILabel			_name						= null;
	
	[SerializeField]
	private UILabel			_points						= null;

	[SerializeField]
	private UILabel			_position					= null;
	
	[SerializeField]
	private UISprite		_team						= null;
	
	private string			_game						= string.Empty;

	
	public string Game
	{
		get { return _game; }
	}
	
	/// <summary>
	/// Populate player ranking info into UI
	/// </summary>
	public void configure(JObject jPlayerRanking, int i)
	{
		JObject user = jPlayerRanking["UserName"].AsObject;
		_name.text = (string)user["ProfileName"];				
		_game = (string)jPlayerRanking["Game"];
		// An unknown team clears the sprite rather than leaving the logo of a previous entry.
		if (  RalreVio.TeamsData.Instance.getTeam((string)user["Team"]) != null)
		{
			_team.spriteName = RalreVio.TeamsData.Instance.getTeam((string)user["Team"]).Logo;
		}
		else
		{
			_team.spriteName = string.Empty;
		}
		// The score is read as a float and truncated, so 12.9 shows as 12.
		_points.text = ((int)jPlayerRanking["Score"].AsFloat).ToString();
		_position.text = i.ToString();
		// The row's GameObject is renamed to its position as well as the label.
		this.gameObject.name = i.ToString();
	}
	
}
