/// <summary>
/// Singleton table of Skill definitions loaded from Definitions/Skills by the shared CommonDefCon
/// loader, with an ID lookup and a call that releases every skill's resources.
/// </summary>
public class CharSkillCon : CommonDefCon<Skill>
{
    private CharSkillCon()
    {
    }

    private static CharSkillCon _instance = new CharSkillCon();

    public static CharSkillCon Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool Startup()
    {
        return Startup("Definitions/Skills");
    }

    public Skill Find(int id)
    {
        foreach (Skill skill in _con)
        {
            if (skill.ID == id)
            {
                return skill;
            }
        }
        return null;
    }

    public void ReleaseResources()
    {
        foreach (Skill skill in _con)
        {
            skill.ReleaseResource();
        }
    }

    /// <summary>
    /// Each skill parses its own record from the shared reader, and false stops the whole table
    /// load.
    /// </summary>
    protected override bool Load(Skill skill, System.IO.TextReader reader)
    {
        return skill.Load(reader);
    }
}
