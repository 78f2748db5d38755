// Namespaces that the files import and that hold none of their types yet.
namespace Assets { }
namespace Client.Inventory { }
namespace ExitGames.Client.Photon { }
namespace Assets._OutGame { }
namespace Assets._GUI._Daikon.Popup { }
namespace Assets.Scripts._Debug { }
namespace Assets.ServiceEngine.ServerEngine { }
namespace Matchmaking { }
namespace LinqTools { }
namespace _UI { }
namespace _GUI._Daikon.Menu.MainMenu { }
