/*
 * Holds one road chunk's template, zone and transition flag, the session set by Init, and its own
 * road runner.
 */
using com.torvinex.pangolin.config;

public class RoadChunkModel
{
    public GameSessionModel         GameSession;
    public RoadChunkTemplate        Template;
    public ZoneTemplate             Zone;
    public bool                     IsTransition;
    public readonly RoadRunner      Runner = new RoadRunner();

    public void Init(GameSessionModel gameSessionModel)
    {
        GameSession = gameSessionModel;
    } 
}
