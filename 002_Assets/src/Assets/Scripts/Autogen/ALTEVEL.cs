// ALTEVEL is the older name of the game's AE namespace: PlayerData was written in it (it is AE.PlayerData, as it is
// called), and older files still import it. PlayerData and Utils are also called with neither namespace imported.
global using PlayerData = AE.PlayerData;
global using Utils = AE.Utils;
