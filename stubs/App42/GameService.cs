// Stands in for the App42 SDK's game and score board services: games and scores live in App42Cloud.
using System;
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.game
{
    /// <summary>
    /// A game here holds only its scores, unlike App42's Game, which also carries its name and
    /// description.
    /// </summary>
    public class Game
    {
        public class Score
        {
            private string _scoreId;
            private string _userName;
            private double _value;
            private DateTime _createdOn;
            internal string _rank;

            internal Score(string userName, double value)
            {
                _scoreId = Guid.NewGuid().ToString("N");
                _userName = userName;
                _value = value;
                _createdOn = DateTime.UtcNow;
            }

            public DateTime GetCreatedOn() { return _createdOn; }
            public string GetRank() { return _rank; }
            public string GetScoreId() { return _scoreId; }
            public string GetUserName() { return _userName; }
            public double GetValue() { return _value; }
        }

        internal List<Score> _scores = new List<Score>();
    }

    public class GameService : App42Service
    {
        /// <summary>
        /// The description is ignored here, whereas App42 stores it with the game.
        /// </summary>
        public void CreateGame(string name, string description, App42CallBack callBack)
        {
            Game game = App42Cloud.CreateGame(name);
            if (game != null)
                App42Cloud.Answer(callBack, game);
            else
                App42Cloud.Fail(callBack, 400, 3400, "Bad Request", "The game with the name '" + name + "' already exists.");
        }

        public void GetAllGames(App42CallBack callBack)
        {
            App42Cloud.Answer(callBack, new List<Game>(App42Cloud.Games.Values));
        }

        public void GetGameByName(string name, App42CallBack callBack)
        {
            ScoreBoardService.Answer(callBack, name, null);
        }
    }

    public class ScoreBoardService : App42Service
    {
        // Answers with the game holding the scores kept by the filter, best first, ranked.
        internal static void Answer(App42CallBack callBack, string gameName, Func<List<Game.Score>, List<Game.Score>> filter)
        {
            Game game;
            if (!App42Cloud.Games.TryGetValue(gameName, out game))
            {
                App42Cloud.Fail(callBack, 404, 3401, "Not Found", "The game with the name '" + gameName + "' does not exist.");
                return;
            }
            List<Game.Score> best = new List<Game.Score>(game._scores);
            best.Sort((a, b) => b.GetValue().CompareTo(a.GetValue()));
            for (int i = 0; i < best.Count; ++i)
                best[i]._rank = (i + 1).ToString();
            Game answer = new Game();
            answer._scores = filter != null ? filter(best) : best;
            App42Cloud.Answer(callBack, answer);
        }

        private static List<Game.Score> OfUser(List<Game.Score> best, string userName)
        {
            return best.FindAll(x => x.GetUserName() == userName);
        }

        private static List<Game.Score> First(List<Game.Score> scores, int count)
        {
            return scores.GetRange(0, Math.Min(count, scores.Count));
        }

        public void SaveUserScore(string gameName, string userName, double value, App42CallBack callBack)
        {
            Game game;
            Game.Score score = new Game.Score(userName, value);
            if (App42Cloud.Games.TryGetValue(gameName, out game))
                game._scores.Add(score);
            Answer(callBack, gameName, s => s.FindAll(x => x == score));
        }

        public void GetScoresByUser(string gameName, string userName, App42CallBack callBack)
        {
            Answer(callBack, gameName, s => OfUser(s, userName));
        }

        public void GetHighestScoreByUser(string gameName, string userName, App42CallBack callBack)
        {
            Answer(callBack, gameName, s => First(OfUser(s, userName), 1));
        }

        public void GetLowestScoreByUser(string gameName, string userName, App42CallBack callBack)
        {
            Answer(callBack, gameName, s => { List<Game.Score> l = OfUser(s, userName); l.Reverse(); return First(l, 1); });
        }

        public void GetAverageScoreByUser(string gameName, string userName, App42CallBack callBack)
        {
            Answer(callBack, gameName, s =>
            {
                List<Game.Score> l = OfUser(s, userName);
                double sum = 0;
                l.ForEach(x => sum += x.GetValue());
                return l.Count == 0 ? l : new List<Game.Score> { new Game.Score(userName, sum / l.Count) };
            });
        }

        public void GetUserRanking(string gameName, string userName, App42CallBack callBack)
        {
            GetHighestScoreByUser(gameName, userName, callBack);
        }

        public void GetTopRankings(string gameName, App42CallBack callBack)
        {
            Answer(callBack, gameName, null);
        }

        public void GetTopRankings(string gameName, DateTime startDate, DateTime endDate, App42CallBack callBack)
        {
            Answer(callBack, gameName, s => s.FindAll(x => x.GetCreatedOn() >= startDate && x.GetCreatedOn() <= endDate));
        }

        public void GetTopNRankings(string gameName, int max, App42CallBack callBack)
        {
            Answer(callBack, gameName, s => First(s, max));
        }
    }
}
