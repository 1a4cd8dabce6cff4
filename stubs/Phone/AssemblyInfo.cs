// The phone host program (stubs/Host) plays the phone's part: it raises lifetime events, pumps the
// dispatcher and stands in for screen and touch, so it reaches the stand-in's internals.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PhoneHost")]
