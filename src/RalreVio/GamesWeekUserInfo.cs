/*
 * Keeps one process-wide set of user details (email, name, surname, nick) behind a lazily created
 * singleton. The private constructor starts every field as an empty string, and the setters store
 * whatever value is given, including null.
 */
namespace RalreVio
{
	public class GamesWeekUserInfo {
		private string _email;
		private string _name;
		private string _surname;
		private string _nick;
		
		private GamesWeekUserInfo() {
			_email		= string.Empty;
			_name		= string.Empty;
			_surname	= string.Empty;
			_nick		= string.Empty;
		}
		
		private static GamesWeekUserInfo _instance = null;
		public static GamesWeekUserInfo Instance {
			get {
				// Every later access returns this same instance.
				if (_instance != null) return _instance;
				_instance = new GamesWeekUserInfo();
				return _instance;
			}
		}
		
		public string Email {
        	get { return _email; } 
        	set { _email = value; } 
		}
		
		public string Name {
        	get { return _name; } 
        	set { _name = value; } 
		}
		
		public string Nick {
        	get { return _nick; } 
        	set { _nick = value; } 
		}
		
		public string SurName {
        	get { return _surname; } 
        	set { _surname = value; } 
		}
	}
}
