// Namespaces that the scripts import but whose types are gone from the project; declared so the imports resolve.
namespace Controllers { }
namespace EP.Utils.Events { }
namespace EP.Utils.MathHelper { }
namespace Interfaces.Generic { }
namespace Interfaces.Enums { }
namespace Interfaces.Structs { }
namespace Interfaces.CameraMove { }
namespace SELDELOR.Analytics { }
namespace Categories { }
namespace Purchasing { }
