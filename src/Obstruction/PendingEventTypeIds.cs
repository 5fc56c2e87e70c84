namespace FendaVia.Influx.Monitoring.Obstruction;

// Temporary, until the event stand-ins (issue 7) are in and ObstructionEvent.cs compiles: the event type ids of
// ObstructionEvent.cs that the auto-configurator and the validator read. Deleted when ObstructionEvent.cs comes in.
public class ObstructionEvent
{
    internal static readonly Guid EventTypeId = new Guid("AC8E84BA-E6EF-48F2-90C7-9F28A8ABC11D");
}

public class OverloadEvent
{
    internal static readonly Guid EventTypeId = new Guid("CFC6BBDB-3C07-4A57-9EF0-5AC97B1BDBC2");
}
