// Namespaces of the studio's libraries that some scripts open without reading anything from them.

namespace JALVIBEX.Events { }
namespace JALVIBEX.Utils { }
namespace JALVIBEX.UI.BD { }
namespace JALVIBEX.Achievements { }
namespace JALVIBEX.SocialPlatforms.DataContract { }
namespace JALVIBEX_Data { }
namespace DataUtility { }
namespace PlayerUtility { }
namespace Games { }
namespace Ei { }
namespace Hub.Store.Helpers { }
namespace UI.Animations { }
