// Stand-in for ArabicSupport (Arabic text fixer plugin): TriggerFunction imports the namespace but calls none of its members.
namespace ArabicSupport
{
}
