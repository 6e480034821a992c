/*
 * A plain data holder for one feedback entry: three star counts plus free-text and question
 * answers, all as public fields.
 */
namespace TrustYourDoctor.GamesummitDemo
{
    public class GameSummitFeedback
    {
        public int artStars;
        public int gameplayStars;
        public int soundStars;
        public string message;
        public string name;
        public string age;
        public string firstQuestionAnswer;
        public string secondQuestionAnswer;
    }
}
