public class ReSkill
{
}
