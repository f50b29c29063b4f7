// Namespaces the scripts import that hold nothing they use.
namespace Rennelor.Audio { }
namespace Rennelor.InAppPurchase { }
namespace Rennelor.NetFramework.Tools { }
namespace Game { }
namespace Commands_Response_Handler { }
namespace Unicorn.Gateway.Model { }
