/*
 * Hands out two timer kinds through the ILnTimerFactory interface: a default one and a
 * not-dispatched one.
 */
using AppLib.Timers;
using pclibCS;


namespace ControlPanel;

public class ControlPanelTimerFactory : ILnTimerFactory
{
    public ILnTimer Create()
    {
        return new WpfTimer();
    }

    public ILnTimer CreateNotDispatched()
    {
        return new WpfNotDispatchedTimer();
    }
}
