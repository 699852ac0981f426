namespace GoalTitlePluginNS
{
    /// <summary>
    /// Класс сохранения комманд для очереди запуска анимации области RPS4LP
    /// </summary>
    internal class QueuedStoryboard4LP
    {
        public TitleWindowStoryboardTypes4LP SbType{ get; }

        public int TeamId{ get; }
        public int PlayerId{ get; }

        public QueuedStoryboard4LP( TitleWindowStoryboardTypes4LP type, int nTeamId, int nPlayerId )
        {
            this.SbType = type;
            this.TeamId = nTeamId;
            this.PlayerId = nPlayerId;
        }
    }
}
