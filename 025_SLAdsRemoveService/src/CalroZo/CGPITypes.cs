namespace CalroZo
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>Типи на GPI</summary>
    [TypeIdentifier("d78ed9de-3165-4b2b-b91c-cbbffdcd8f2e", "CalroZo.CGPITypes")]
    public enum CGPITypes
    {
        /// <summary>Логичен изходен сигнал с режим на работа:
        /// - Включен (логическа 1);
        /// - Изключен (логическа 0);
        /// - Пулс (0->1->0);
        /// </summary>
        GPIT_OutputBool,

        /// <summary>Логичен входен сигнал с режим на работа:
        /// - Зает (логическа 1);
        /// - Свободен (логическа 0);
        /// </summary>
        GPIT_InputBool,

        /// <summary>Манипулативен изходен сигнал с режим на работа:
        /// - Отключен (логическа 0);
        /// - Актуализация (0->1->0);
        /// </summary>
        GPIT_OutputHandle,

        /// <summary>Манипулативен входен сигнал с режим на работа (модификация):
        /// -- Натиснат:(0->1);
        /// -- Отпуснат (1->0);
        /// </summary>
        GPIT_InputHandle,

        /// <summary>Входен сигнал със състояния при безконтактен сензор с режим на работа:
        /// -- Включен (1);
        /// -- Изключен (0);
        /// </summary>
        GPIT_Sensor,

        /// <summary>Изходен логичен сигнал, синхронизиран с заетостта на входовете от група - Логическо ИЛИ с изключване (захранване с маса)</summary>
        GPIT_SynchroByOr,

        /// <summary>Изходен логичен сигнал, синхронизиран с заетостта на входовете от група - Логическо И с изключване (захранване с маса)</summary>
        GPIT_SynchroByAnd,

        /// <summary>Изходен логичен сигнал, синхронизиран с заетостта на входовете от група - Логическо Изключващо ИЛИ с изключване (захранване с маса)</summary>
        GPIT_SynchroByExcl,

        /// <summary>Входен сигнал с режим на работа (с противозаедняне):
        /// -- Завъртян до край нагоре(0->1->0);
        /// -- Завъртян до край надолу (1->0->1);
        /// </summary>
        GPIT_InputWheel,

        /// <summary>Текстов изходен сигнал с режим на работа:
        /// - Промяна (0->1);
        /// </summary>
        GPIT_OutputText,

        /// <summary>Манипулативен изходен сигнал с режим на работа:
        /// - Отключен (логическа 0);
        /// - Актуализация (0->1);
        /// </summary>
        GPIT_OutputCommand,

        /// <summary>Манипулативен входен сигнал с режим на работа:
        /// - Отпуснат (0->1);
        /// - Натиснат (1->0);
        /// </summary>
        GPIT_InputCommand,
        /// <summary>
        /// Unlike the earlier members, these two carry no description; the earlier members take
        /// implicit values from 0 in declaration order, so new types must go before these last two
        /// entries or the numbers shift.
        /// </summary>
        GPIT_AutoDetect,
        /// <summary>
        /// Placed last, so its value equals the count of members before it.
        /// </summary>
        GPIT_TotalTypes
    }
}
