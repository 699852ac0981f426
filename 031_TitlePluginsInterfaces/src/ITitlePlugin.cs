using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using TitlePluginsInterfaces.Events;

namespace TitlePluginsInterfaces
{
    /// <summary>Интерфейс плагина титров</summary>
	public interface ITitlePlugin
    {
        /// <summary>Plugin is paused</summary>
        bool Paused { get; set;  }

		/// <summary>Plugin name</summary>
		string Name { get; }

        /// <summary>Plugin description</summary>
        string Description { get; }

        /// <summary>Plugin is show full screen title.</summary>
        bool FullScreenTitle { get; }

        /// <summary>Plugin is supported multithreading.</summary>
        bool SupportedMultithreading { get; }

        /// <summary>Плагин поддерживает конфигурирование в процессе работы через добавление кнопки CONFIG.</summary>
        bool SupportedRunTimeConfig { get; }


        /// <summary>Метод инициализирует плагин</summary>
        void Initialize(int processorsNum, int fifoSize);


        /// <summary>Метод деактивирует плагин</summary>
		void Deinitialize();


        /// <summary>Метод возвращает FIFO, с готовыми кадрами</summary>
        void GetFifo(out Fifo fifo);


		/// <summary>Метод запускает плагин</summary>
		void Start();

        /// <summary>
        /// Метод останавливает все кадры, лежащие в FIFO, а после этого заканчивает работу плагина.
        /// </summary>
        bool Stop();

        /// <summary>Метод экстренно прерывает работу плагина</summary>
        void Abort(); // стереть все кадры



		/// <summary>
		/// Метод возвращает полный путь к xaml файлу контрола, который отображается внутри этого плагина
		/// </summary>
		void GetXamlFile(out string fileName);

		/// <summary>Метод отображения на экран окна диалога конфигурирования</summary>
		void ShowConfigDialog(Window owner, out bool bOk);

        /// <summary>Метод отображения диалога конфигурирования во время работы плагина.</summary>
        void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk);

        /// <summary>Метод сохраняет параметры плагина в XML узле</summary>
        void Save(XmlElement objElement);

		/// <summary>Метод загружает параметры плагина из XML узла</summary>
		void Load(XmlElement objElement);


		/// <summary>Метод передает внутрь плагина объект таймера</summary>
		void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj);


        /// <summary>Метод передает информацию о текущем активном проекте</summary>
        void SetCurrentProjectPath(string projPath);


        /// <summary> Событие возникает при ошибке вывода на экран текущей анимации </summary>
        event EventHandler<TitleAnimationErrorEventArgs> TitleAnimationError;

		/// <summary> Событие возникает при остановке вывода на экран анимации </summary>
		event EventHandler TitleAnimationStopped;
		/// <summary>
		/// TitleAnimationStopping, Running and Run match the IAnimator events of the same names, so
		/// a plugin can forward them unchanged.
		/// </summary>
		event EventHandler TitleAnimationStopping;

		/// <summary> Событие возникает при запуске анимации на воспроизведение </summary>
		event EventHandler TitleAnimationRunning;
        /// <summary>
        /// IAnimator also has TitleAnimationNeedTake and TitleAnimationFIFOStop, which have no
        /// counterpart on this interface.
        /// </summary>
        event EventHandler TitleAnimationRun;

		/// <summary> Событие возникает при паузе(разпаузе) анимации </summary>
		event EventHandler<TitleAnimationPausedEventArgs> TitleAnimationPaused;

		/// <summary> Событие возникает, когда проигрывание анимации было остановлено на кадре</summary>
		event EventHandler<TitleAnimationStopAtFrameEventArgs> TitleAnimationStoppedAtFrame;
    }
}
