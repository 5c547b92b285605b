// Namespaces the block game's GameHandler imports; what it uses from them lives in the global
// namespace. Note: inside namespace ObviNor the simple name Common means ObviNor.Common, so the
// global Common class is written global::Common there.
namespace ObviNor.Common { }
namespace ObviNor.Common.EventManagers.EventBases { }
namespace ObviNor.Hill { }
