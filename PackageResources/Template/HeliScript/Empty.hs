//{"tags":["basic"],"summary":"An empty component: its constructor runs once, Update every frame."}
component Empty
{
    public Empty()
    {
    }

    public void Update()
    {
    }
}
