using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void ColumnStatusShowsHighlightOrTheLightsMaterial()
    {
        Game game = new GameObject("Game").AddComponent<Game>();
        game.matHighlight = new Material { name = "highlight" };
        GameObject columnObject = new GameObject("Column");
        Renderer renderer = columnObject.AddComponent<Renderer>();
        ColumnScript column = columnObject.AddComponent<ColumnScript>();
        column.matDefault = new Material { name = "default" };
        column.matDefault_lightsout = new Material { name = "lightsout" };

        column.setStatus("highlight");
        Assert.Equal("highlight", renderer.material.name);
        game.status = "lightsout";
        column.setStatus();
        Assert.Equal("lightsout", renderer.material.name);
        game.status = "";
        column.setStatus();
        Assert.Equal("default", renderer.material.name);
    }
}
