global using DALTETEC.Core;
global using DALTETEC.UI;
global using FSM = DALTETEC.Core.FSM;
