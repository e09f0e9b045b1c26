namespace GameUtils
{
}
