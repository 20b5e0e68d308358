// MAPI33's namespaces as the wrapper's files name them.
global using MapiTypes = MAPI33.MapiTypes;
global using MapiRestrictions = MAPI33.MapiRestrictions;
global using WellKnownValues = MAPI33.WellKnownValues;
global using EDK = MAPI33.EDK;
