namespace GoalTitlePluginNS
{
    // для BigNumber и BigNUmberAddon
    internal enum TitleWindowStoryboardTypes
    {
        // Стопы
        Stopped,

        // Титульник гола
        AppearanceSb,
        /// <summary>
        /// Each appearance animation has a matching disappearance value; keep pairs together when
        /// adding members.
        /// </summary>
        DisappearanceSb,

        // Доп. Информация
        IdleSb,

        // Голы
        Goal1Sb,
        Goal2Sb,

        // Удаления
        Delete1Team1,
        Delete1Team2,
        Delete2Team1,
        Delete2Team2,

        // Исчезновниеие удалений
        DisappearanceDelete1Team1,
        DisappearanceDelete1Team2,
        DisappearanceDelete2Team1,
        DisappearanceDelete2Team2,

        // Перемещение удалений
        DeleteTeam1toTeam2,
        DeleteTeam2toTeam1,

        // Выход из удаления
        FullStrengthTeam1,
        FullStrengthTeam2,

        // ДВ
        AddTimeAppearance,      // Появление блока
        AddTimeDisappearance,   // Исчезновение блока

        // Пустые ворота
        Team1EmptyNetAppearance,
        Team2EmptyNetAppearance,
        Team1EmptyNetDisappearance,
        Team2EmptyNetDisappearance,

        // Задержанное удаление
        Team1DelayedPenaltyAppearance,
        Team2DelayedPenaltyAppearance,
        Team1DelayedPenaltyDisappearance,
        Team2DelayedPenaltyDisappearance,

        // Non Stop Play
        NonStopPlayAppearance,
        NonStopPlayDisappearance
    };

    // Вывод Big Number для рекордсменов турнира в подлоге
    // Storyboard области RPS4LP
    internal enum TitleWindowStoryboardTypes4LP
    {
        // 0 - Остановка подлога
        LastPlayerNone,

        // 1 - Последний момент времени игры имя-фамилия рекордсмена на фоне
        LastPlayerIdle,

        // 2 - Имя-фамилия рекордсмена и трехзначный счетчик над ней
        LastPlayerScore,

        // 3 - Имя-фамилия рекордсмена и двузначный счетчик над ней
        LastPlayerFouls
    };
}
