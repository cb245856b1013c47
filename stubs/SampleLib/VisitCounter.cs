// Stand-in: a helper class of the sample Dranetec application, which the browser loads as a
// dependency listed in home.xml
namespace SampleLib
{
    public static class VisitCounter
    {
        public static string Describe(int visits)
        {
            if (visits == 1)
                return "This is your first visit";
            return "You have visited this view " + visits + " times";
        }
    }
}
