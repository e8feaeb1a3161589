namespace PririRix.JT
{
    public enum EnemyType
    {
        Enemy1,
        Enemy2,
        Enemy3,
        EnemyLeaping,
        Hunter
    }
}
