namespace Welletec.AU.InstallLogPlugin
{
    public partial class Recomendation
    {
        /// <summary>
        /// Recommendations are the same when their codes are.
        /// </summary>
        public bool Equals(Recomendation other)
        {
            return other != null && RecomendationCode == other.RecomendationCode;
        }
    }
}
