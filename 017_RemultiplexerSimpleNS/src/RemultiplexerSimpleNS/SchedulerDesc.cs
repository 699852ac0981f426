/*
 * Describes one scheduler connection: Address and AutoConnect are dependency properties the UI can
 * bind to, Connected is a flag, and an SLGScheduler is what Connect and Disconnect drive. Within
 * this class, Connected is set only by Connect and Disconnect, and only when the scheduler's own
 * IsConnected state calls for a change.
 */
using System;
using System.Windows;
using SLGraphClient;


namespace RemultiplexerSimpleNS
{
    public class SchedulerDesc : DependencyObject, ICloneable
    {
        /// <summary>
        /// Address defaults to "localhost"; AutoConnect and Connected default to false.
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(string), typeof(SchedulerDesc), new PropertyMetadata("localhost"));
        public static readonly DependencyProperty AutoConnectProperty = DependencyProperty.Register("AutoConnect", typeof(bool), typeof(SchedulerDesc), new PropertyMetadata(false));
        public static readonly DependencyProperty ConnectedPropery = DependencyProperty.Register("Connected", typeof(bool), typeof(SchedulerDesc), new PropertyMetadata(false));

        private SLGScheduler _scheduler;
        public SLGScheduler Scheduler
        {
            get { return _scheduler; }
            private set { _scheduler = value; }
        }
        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool AutoConnect
        {
            get { return (bool)GetValue(AutoConnectProperty); }
            set { SetValue(AutoConnectProperty, value); }
        }

        public bool Connected
        {
            get { return (bool)GetValue(ConnectedPropery); }
            set { SetValue(ConnectedPropery, value); }
        }

        /// <summary>
        /// With false, no scheduler is created and Scheduler stays null until Clone assigns one.
        /// </summary>
        public SchedulerDesc(bool bCreateScheduler)
        {
            if (bCreateScheduler)
                _scheduler = new SLGScheduler();
        }

        public void Connect()
        {
            if (_scheduler.IsConnected == false)
            {
                // Any non-zero return from Connect counts as failure: Connected is cleared and the
                // exception carries a resource message.
                if(_scheduler.Connect(Address) != 0)
                {
                    Connected = false;
                    throw new System.InvalidOperationException(StringResources.Scheduler_UnableToConnect);
                }
                Connected = true;
            }
        }
        public void Disconnect()
        {
            if (_scheduler.IsConnected)
            {
                _scheduler.Disconnect();
                Connected = false;
            }
        }

        public object Clone()
        {
            // The copy shares the same SLGScheduler instance rather than creating one, so
            // connecting or disconnecting through either object acts on the same scheduler.
            return new SchedulerDesc(false) { Address = Address, AutoConnect = AutoConnect, Scheduler = Scheduler };
        }
    }
}
