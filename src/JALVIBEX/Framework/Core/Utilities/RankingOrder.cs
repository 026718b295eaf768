namespace JALVIBEX.Ranking
{
    public static class RankingOrder
    {
        // Rank of each score, 0 for the best; equal scores share a rank and the next rank counts them all (1st, 1st, 3rd).
        public static int[] GetRanking(int[] i_Scores)
        {
            int[] ranking = new int[i_Scores.Length];
            for (int i = 0; i < i_Scores.Length; i++)
            {
                for (int j = 0; j < i_Scores.Length; j++)
                {
                    if (i_Scores[j] > i_Scores[i])
                        ranking[i]++;
                }
            }
            return ranking;
        }
    }
}
