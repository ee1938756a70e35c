// Stand-in for the Ast library: CharacterSelectPageScrollView imports the namespace and uses none of its members.
namespace Ast { }
