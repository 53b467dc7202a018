namespace InstInterface.Observers
{
}
