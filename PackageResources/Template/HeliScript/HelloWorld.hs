//{"tags":["basic","log"],"summary":"Writes a line to the console when the world starts."}
component HelloWorld
{
    public HelloWorld()
    {
        hsSystemWriteLine("Hello, world!");
    }
}
