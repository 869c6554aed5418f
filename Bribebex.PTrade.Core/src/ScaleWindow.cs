namespace Bribebex.PTrade.Core
{
    public class ScaleWindow : Plugin, IScaleWindow
    {
        public double Scale
        {
            get { return GetValue(() => Scale); }
            set { SetValue(() => Scale, value); }
        }
        public ScaleWindow()
        {
            // The saved window scale is used at startup, with 1 as the default when nothing is
            // stored. A ScaleMessage changes it while running.
            Scale = ConfigHelper.Read<double>("SystemSetting/WindowScale", 1d);
        }

        protected override void RegisterMessages()
        {
            this.SubscribeMessage<ScaleMessage>((msg) => { Scale = msg.Scale; });
            base.RegisterMessages();
        }
    }
}
