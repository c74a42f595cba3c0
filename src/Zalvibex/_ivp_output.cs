namespace Zalvibex
{
}
