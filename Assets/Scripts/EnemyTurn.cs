/*
 * Runs one computer-controlled enemy turn as a per-frame state machine. OnUpdateInternal steps
 * from OnUpdateReady to OnUpdateStart, optionally through OnUpdateMove, then to
 * OnUpdateDecideSkill and OnUpdateConfirmSkill, and finally hands off to focusing and skill
 * playback. OnUpdateStart picks a Move method by enemy type. Each Move method clears and refills
 * the AISel record (value, standing tile, skill) on every candidate target, takes the target with
 * the highest value and paths the unit to that tile. Scores are SkillHelper attack points times
 * hit percentages, times the number of players a mass skill would catch, while heals and cures are
 * scored separately. _targetUnit and _selectedSkill carry the choice from the Move step into the
 * skill steps, which show the counter/evade and battle-info panels before the skill is readied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// _turnUnit is the acting enemy throughout, and _field holds whatever reach, range or skill marks
/// were painted last, so the order of FindAllReaches, FindRangeReach and FindSkillReaches calls
/// decides what IsMovable, IsInRange and IsAttackable report.
/// </summary>
public class EnemyTurn : UnitTurn
{
    /// <summary>
    /// Supplies the PlayerID that pursuit targets 0 and 1 chase; it is released in OnDestroy.
    /// </summary>
    private BILoseCondition _loseCondition;

    /// <summary>
    /// Unit chosen by a Move method: a player to attack, or an ally for a healer. OnUpdateMove and
    /// OnUpdateDecideSkill read its position, and CompleteTurn resets it to null.
    /// </summary>
    private UnitInfo _targetUnit;

    /// <summary>
    /// Whether the attacked player may counter; set by CheckPlayerCounter and ANDed with the
    /// player's own choice on confirm.
    /// </summary>
    private bool _bEnableCounter;

    public EnemyTurn(BattleField field, List<Player> players, List<Enemy> enemies, BILoseCondition loseCondition) : base(field, players, enemies)
    {
        _loseCondition = loseCondition;
    }

    public override void StartTurn(UnitInfo unitInfo)
    {
        base.StartTurn(unitInfo);
        // Assigned after base.StartTurn so the first update of this turn runs OnUpdateReady.
        OnUpdateInternal = OnUpdateReady;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _loseCondition = null;
    }

    protected override void CompleteTurn(bool bWait)
    {
        // Cleared before the base completes the turn so the next turn starts without a target.
        _targetUnit = null;
        base.CompleteTurn(bWait);
    }

    private bool IsCurrentPos(int x, int y)
    {
        // Callers accept the acting unit's own tile alongside movable tiles, so staying put stays
        // an option when scoring standing spots.
        return _turnUnit.PosX == x && _turnUnit.PosY == y;
    }

    private bool IsMovable(int x, int y, bool bRange)
    {
        // With bRange set, the tile must also lie inside the area last marked by
        // _field.FindRangeReach; this is how guard enemies are kept near the ally they guard.
        return bRange ? _field.IsMovable(x, y) && _field.IsInRange(x, y) : _field.IsMovable(x, y);
    }

    private bool DoesHavePlayerNeighbor(int x, int y)
    {
        // Only the four orthogonal neighbours are checked, and each probe is bounds-checked so
        // edge tiles never look outside the map.
        if ((x > 0 && _field.IsPlayer(x - 1, y)) || (x < _field.MapWidth - 1 && _field.IsPlayer(x + 1, y)) || (y > 0 && _field.IsPlayer(x, y - 1)) || (y < _field.MapHeight - 1 && _field.IsPlayer(x, y + 1)))
        {
            return true;
        }
        return false;
    }

    private Enemy FindEnemy(int objID)
    {
        // Linear search by ObjID that returns null on no match; the Move methods then treat a
        // guard as having nothing to guard.
        foreach (var enemy in _enemies)
        {
            if (enemy.ObjID == objID)
            {
                return enemy;
            }
        }
        return null;
    }

    private Player FindNearestPlayer(Enemy me)
    {
        Player nearestPlayer = null;
        float minDist = float.PositiveInfinity;
        // Squared Euclidean distance from the acting unit avoids a square root. Ties keep the
        // earlier player in _players, and null comes back only when _players is empty.
        Vector2 pos = new Vector2(_turnUnit.PosX, _turnUnit.PosY);
        foreach (var player in _players)
        {
            Vector2 playerPos = new Vector2(player.PosX, player.PosY);
            float dist = (pos - playerPos).sqrMagnitude;
            if (dist < minDist)
            {
                nearestPlayer = player;
                minDist = dist;
            }
        }
        return nearestPlayer;
    }

    private Enemy FindNearestEnemy(Enemy me)
    {
        Enemy nearestEnemy = null;
        float minDist = float.PositiveInfinity;
        Vector2 pos = new Vector2(_turnUnit.PosX, _turnUnit.PosY);
        foreach (var enemy in _enemies)
        {
            // Skips me by reference, so null is returned when me is the only enemy; MoveHealer
            // checks for that.
            if (enemy != me)
            {
                Vector2 enemyPos = new Vector2(enemy.PosX, enemy.PosY);
                float dist = (pos - enemyPos).sqrMagnitude;
                if (dist < minDist)
                {
                    nearestEnemy = enemy;
                    minDist = dist;
                }
            }
        }
        return nearestEnemy;
    }

    private bool IsTherePlayerInRange(Enemy me)
    {
        // Measured from me.OriginalPos rather than the current tile, with radius me.AI.Range. This
        // call overwrites the field's range marks, so any IsInRange check made after it sees this
        // area.
        _field.FindRangeReach(me.OriginalPos.x, me.OriginalPos.y, me.AI.Range);
        foreach (var player in _players)
        {
            if (_field.IsInRange(player.PosX, player.PosY))
            {
                return true;
            }
        }
        return false;
    }

    private Player FindPursuitPlayer(Enemy me, bool bWizard)
    {
        // PursuitTarget 0 and 1 both chase the player whose DefChar.ID matches the lose
        // condition's PlayerID, 2 chases the lowest worth and 3 the nearest player. Any other
        // value, or no ID match, gives null.
        if (me.AI.PursuitTarget == 0 || me.AI.PursuitTarget == 1)
        {
            foreach (var player in _players)
            {
                if (player.DefChar.ID == _loseCondition.PlayerID)
                {
                    return player;
                }
            }
        }
        else if (me.AI.PursuitTarget == 2)
        {
            Player weakestPlayer = null;
            float minWorth = float.PositiveInfinity;
            foreach (var player in _players)
            {
                // Worth weights the hit-point ability by 0.6 and defense (magical defense when
                // bWizard) by 0.4: 100 and 30 give 60 + 12 = 72. It uses the ability value, not
                // remaining HP, and ties keep the first player.
                float worth;
                if (bWizard)
                {
                    worth = player.GetCurrentAbility(Ability.Kind.kHitPoint) * 0.6f + player.GetCurrentAbility(Ability.Kind.kMagicalDefense) * 0.4f;
                }
                else
                {
                    worth = player.GetCurrentAbility(Ability.Kind.kHitPoint) * 0.6f + player.GetCurrentAbility(Ability.Kind.kDefense) * 0.4f;
                }
                if (minWorth > worth)
                {
                    minWorth = worth;
                    weakestPlayer = player;
                }
            }
            return weakestPlayer;
        }
        else if (me.AI.PursuitTarget == 3)
        {
            return FindNearestPlayer(me);
        }
        return null;
    }

    private int CountPlayersInCircularRange(int x, int y, Skill skill)
    {
        int count = 0;
        // Walks diamond rings of Manhattan radius EnabledRange down to DisabledRange + 1 around
        // (x, y). Each ring visits its 4i tiles, so radii 2 and 1 check 8 + 4 = 12 tiles. The
        // parameter x is stepped along the ring and is back at its start after each full ring.
        for (int i = skill.EnabledRange; i > skill.DisabledRange; i--)
        {
            int k = i;
            // After this loop k equals -i, which is where the second half of the ring starts.
            for (; k > -i; k--)
            {
                int tileY = y + k;
                if (x >= 0 && x < _field.MapWidth && tileY >= 0 && tileY < _field.MapHeight && _field.IsPlayer(x, tileY))
                {
                    count++;
                }
                // For i = 1 the two loops visit (x, y+1), (x-1, y), (x, y-1) and (x+1, y) in that
                // order and leave x where it began; for i = 2 the first loop reaches x-2 at k = 0
                // and walks back.
                x += ((k > 0) ? -1 : 1);
            }
            for (; k < i; k++)
            {
                int tileY = y + k;
                if (x >= 0 && x < _field.MapWidth && tileY >= 0 && tileY < _field.MapHeight && _field.IsPlayer(x, tileY))
                {
                    count++;
                }
                x += ((k < 0) ? 1 : -1);
            }
        }
        return count;
    }

    private int CountPlayersInRange(int x, int y, int range)
    {
        int count = 0;
        // Same ring walk as CountPlayersInCircularRange, but from radius range down to 1, so the
        // centre tile itself is never counted. Range 5 covers 4+8+12+16+20 = 60 tiles, and a range
        // of 0 or less counts nothing.
        for (int i = range; i > 0; i--)
        {
            int k = i;
            for (; k > -i; k--)
            {
                int tileY = y + k;
                if (x >= 0 && x < _field.MapWidth && tileY >= 0 && tileY < _field.MapHeight && _field.IsPlayer(x, tileY))
                {
                    count++;
                }
                x += ((k > 0) ? -1 : 1);
            }
            for (; k < i; k++)
            {
                int tileY = y + k;
                if (x >= 0 && x < _field.MapWidth && tileY >= 0 && tileY < _field.MapHeight && _field.IsPlayer(x, tileY))
                {
                    count++;
                }
                x += ((k < 0) ? 1 : -1);
            }
        }
        return count;
    }

    private int CountPlayersInRange(Player p, Skill skill)
    {
        // Centred on the target player, so only players around p count, not p's own tile; a lone
        // target yields 0.
        return CountPlayersInRange(p.PosX, p.PosY, skill.SkillRange);
    }

    private void SetGeneralValue(Player p, int x, int y, Skill skill, DirDefs.CharDir dir)
    {
        int counterPercentage = 0;
        // Scores attacking p from tile (x, y) facing dir and keeps the best tile in p.AISel. The
        // threshold is 20 plus a tenth of p's quickness lead over the attacker, truncated: 50
        // against 30 gives 22. Only when p's SequenceValue reaches it is p's counter with its
        // first skill estimated.
        int counterThreshold = 20 + (p.GetCurrentAbility(Ability.Kind.kQuickness) - _turnUnit.GetCurrentAbility(Ability.Kind.kQuickness)) / 10;
        if (p.SequenceValue >= counterThreshold)
        {
            counterPercentage = SkillHelper.GetCounterPercentage(p.DefSkilledChar.Skills[0].Skill, p, _turnUnit, dir);
        }
        int percentage = SkillHelper.GetPercentage(skill, _turnUnit, p, 1, false, p.SequenceValue >= counterThreshold, dir);
        int attackPoint = SkillHelper.GetAttackPoint(skill, _turnUnit, p, 0);
        int counterAttackPoint = ((counterPercentage != 0) ? SkillHelper.GetAttackPoint(p.DefSkilledChar.Skills[0].Skill, p, _turnUnit, 0) : 0);
        float value = 0f;
        // Single targets score expected damage minus expected counter damage: 40 attack at 80%
        // less 10 at 50% gives 32 - 5 = 27. Mass skills instead multiply by a player count and
        // ignore the counter.
        if (skill.IsMassEffect)
        {
            if (!(skill.Effects[0] is SkillEffectCircularAttack))
            {
                value = attackPoint * percentage * 0.01f * CountPlayersInRange(p, skill);
            }
            else
            {
                value = attackPoint * percentage * 0.01f * CountPlayersInCircularRange(x, y, skill);
            }
        }
        else
        {
            value = attackPoint * percentage * 0.01f - counterAttackPoint * counterPercentage * 0.01f;
        }
        // NegativeInfinity marks no score yet, so the first scored tile always writes. Later tiles
        // replace it only when strictly higher, so ties keep the earlier tile.
        if (p.AISel.value != float.NegativeInfinity)
        {
            if (p.AISel.value < value)
            {
                p.AISel.value = value;
                p.AISel.pos = new Position(x, y);
            }
        }
        else
        {
            p.AISel.value = value;
            p.AISel.pos = new Position(x, y);
        }
    }

    private bool FindRangeSkillPos(UnitInfo unit, Skill skill, bool bRange, bool bCheckNeighbor)
    {
        // Searches the rings around unit from EnabledRange inwards and stores the first acceptable
        // standing tile in unit.AISel.pos, so the farthest usable ring wins. A tile qualifies if
        // it is movable (and in range when bRange) or is the acting unit's own tile, and, with
        // bCheckNeighbor, has no player next to it. Returns false and leaves pos untouched when
        // none fit.
        int posX = unit.PosX;
        int posY = unit.PosY;
        for (int i = skill.EnabledRange; i > skill.DisabledRange; i--)
        {
            int k = i;
            for (; k > -i; k--)
            {
                int tileY = posY + k;
                if (posX >= 0 && posX < _field.MapWidth && tileY >= 0 && tileY < _field.MapHeight && (IsMovable(posX, tileY, bRange) || IsCurrentPos(posX, tileY)) && (!bCheckNeighbor || !DoesHavePlayerNeighbor(posX, tileY)))
                {
                    unit.AISel.pos = new Position(posX, tileY);
                    return true;
                }
                // posX is advanced exactly as in the counting walk and is back at unit.PosX after
                // each full ring.
                posX += ((k > 0) ? -1 : 1);
            }
            for (; k < i; k++)
            {
                int tileY = posY + k;
                if (posX >= 0 && posX < _field.MapWidth && tileY >= 0 && tileY < _field.MapHeight && (IsMovable(posX, tileY, bRange) || IsCurrentPos(posX, tileY)) && (!bCheckNeighbor || !DoesHavePlayerNeighbor(posX, tileY)))
                {
                    unit.AISel.pos = new Position(posX, tileY);
                    return true;
                }
                posX += ((k < 0) ? 1 : -1);
            }
        }
        return false;
    }

    private void DetermineGeneralValue(Player p, Skill skill, bool bRange)
    {
        // Tries the four tiles orthogonally next to p. Each direction passed is the one from that
        // tile toward p, e.g. the tile at x - 1 faces kEast, matching how OnUpdateMove turns the
        // unit. Off-map or blocked tiles, other than the acting unit's own, are skipped.
        int posX = p.PosX;
        int posY = p.PosY;
        if (posX > 0 && (IsMovable(posX - 1, posY, bRange) || IsCurrentPos(posX - 1, posY)))
        {
            SetGeneralValue(p, posX - 1, posY, skill, DirDefs.CharDir.kEast);
        }
        if (posX < _field.MapWidth - 1 && (IsMovable(posX + 1, posY, bRange) || IsCurrentPos(posX + 1, posY)))
        {
            SetGeneralValue(p, posX + 1, posY, skill, DirDefs.CharDir.kWest);
        }
        if (posY > 0 && (IsMovable(posX, posY - 1, bRange) || IsCurrentPos(posX, posY - 1)))
        {
            SetGeneralValue(p, posX, posY - 1, skill, DirDefs.CharDir.kNorth);
        }
        if (posY < _field.MapHeight - 1 && (IsMovable(posX, posY + 1, bRange) || IsCurrentPos(posX, posY + 1)))
        {
            SetGeneralValue(p, posX, posY + 1, skill, DirDefs.CharDir.kSouth);
        }
        // The skill is recorded only if some tile was scored; otherwise p keeps no value and can
        // never win the max selection in the Move methods.
        if (p.AISel.value != float.NegativeInfinity)
        {
            p.AISel.skill = skill;
        }
    }

    private void DetermineRangeValue(Player p, bool bRange, bool bCheckNeighbor)
    {
        // Tries skills from the last slot down to slot 0 and stops at the first one that is
        // affordable and has a standing tile. A later slot therefore takes priority over a
        // stronger skill, and the value is attack times percentage times targets.
        for (int i = _turnUnit.DefSkilledChar.Skills.Length - 1; i >= 0; i--)
        {
            if (_turnUnit.DefSkilledChar.Skills[i].Skill.ConsumingMana <= _turnUnit.Mana && FindRangeSkillPos(p, _turnUnit.DefSkilledChar.Skills[i].Skill, bRange, bCheckNeighbor))
            {
                p.AISel.skill = _turnUnit.DefSkilledChar.Skills[i].Skill;
                int attackPoint = SkillHelper.GetAttackPoint(_turnUnit.DefSkilledChar.Skills[i].Skill, _turnUnit, p, 0);
                int percentage = SkillHelper.GetPercentage(_turnUnit.DefSkilledChar.Skills[i].Skill, _turnUnit, p, 2, false, false);
                int targetCount = (_turnUnit.DefSkilledChar.Skills[i].Skill.IsMassEffect ? CountPlayersInRange(p, _turnUnit.DefSkilledChar.Skills[i].Skill) : 1);
                p.AISel.value = attackPoint * percentage * 0.01f * targetCount;
                break;
            }
        }
    }

    private void DetermineWizardValue(Player p, bool bRange, bool bCheckNeighbor, bool bPureAttack)
    {
        // Slot 0 is never tried. bPureAttack splits the skills into two passes: pure attacks plus
        // skills whose first effect is infection in one, everything else in the other.
        for (int i = _turnUnit.DefSkilledChar.Skills.Length - 1; i >= 1; i--)
        {
            if (_turnUnit.DefSkilledChar.Skills[i].Skill.ConsumingMana > _turnUnit.Mana)
            {
                continue;
            }
            if (bPureAttack)
            {
                if (!SkillHelper.IsPureAttackable(_turnUnit.DefSkilledChar.Skills[i].Skill) && _turnUnit.DefSkilledChar.Skills[i].Skill.Effects[0].Kind != SkillEffect.Category.kInfection)
                {
                    continue;
                }
            }
            else if (SkillHelper.IsPureAttackable(_turnUnit.DefSkilledChar.Skills[i].Skill) || _turnUnit.DefSkilledChar.Skills[i].Skill.Effects[0].Kind == SkillEffect.Category.kInfection)
            {
                continue;
            }
            if (FindRangeSkillPos(p, _turnUnit.DefSkilledChar.Skills[i].Skill, bRange, bCheckNeighbor))
            {
                int targetCount = (_turnUnit.DefSkilledChar.Skills[i].Skill.IsMassEffect ? CountPlayersInRange(p, _turnUnit.DefSkilledChar.Skills[i].Skill) : 1);
                bool bInfection = false;
                SkillEffect[] effects = _turnUnit.DefSkilledChar.Skills[i].Skill.Effects;
                foreach (SkillEffect skillEffect in effects)
                {
                    if (skillEffect.Kind == SkillEffect.Category.kInfection)
                    {
                        bInfection = true;
                        break;
                    }
                }
                // An infection skill is passed over for an infected player, and a curse-first
                // skill for a cursed one, so these skills are only chosen against players without
                // that status. FindRangeSkillPos has already written p.AISel.pos at this point,
                // but selection in the Move methods goes by value.
                if (bInfection && p.IsInfected)
                {
                    continue;
                }
                if (_turnUnit.DefSkilledChar.Skills[i].Skill.Effects[0].Kind == SkillEffect.Category.kCurse)
                {
                    if (p.IsCursed)
                    {
                        continue;
                    }
                }
                p.AISel.skill = _turnUnit.DefSkilledChar.Skills[i].Skill;
                int attackPoint = SkillHelper.GetAttackPoint(_turnUnit.DefSkilledChar.Skills[i].Skill, _turnUnit, p, 0);
                int percentage = SkillHelper.GetPercentage(_turnUnit.DefSkilledChar.Skills[i].Skill, _turnUnit, p, 2, false, false);
                p.AISel.value = attackPoint * percentage * 0.01f * targetCount;
                break;
            }
        }
    }

    private void DetermineHealerValue(Enemy e, bool bRange, bool bCheckNeighbor)
    {
        for (int i = _turnUnit.DefSkilledChar.Skills.Length - 1; i >= 1; i--)
        {
            if (_turnUnit.DefSkilledChar.Skills[i].Skill.ConsumingMana <= _turnUnit.Mana)
            {
                // A heal is sought only when HP is at most 80% of the hit-point ability, truncated
                // (100 gives 80), and scores the missing HP: 75 of 100 scores 25. Otherwise a cure
                // skill scores a flat 1. A wounded ally with no usable heal skill is never offered
                // a cure.
                if (e.HP <= (int)(e.GetCurrentAbility(Ability.Kind.kHitPoint) * 0.8f))
                {
                    if (_turnUnit.DefSkilledChar.Skills[i].Skill.Effects[0].Kind == SkillEffect.Category.kHeal && FindRangeSkillPos(e, _turnUnit.DefSkilledChar.Skills[i].Skill, bRange, bCheckNeighbor))
                    {
                        e.AISel.skill = _turnUnit.DefSkilledChar.Skills[i].Skill;
                        e.AISel.value = e.GetCurrentAbility(Ability.Kind.kHitPoint) - e.HP;
                        break;
                    }
                }
                else if (_turnUnit.DefSkilledChar.Skills[i].Skill.Effects[0].Kind == SkillEffect.Category.kCure && FindRangeSkillPos(e, _turnUnit.DefSkilledChar.Skills[i].Skill, bRange, bCheckNeighbor))
                {
                    e.AISel.skill = _turnUnit.DefSkilledChar.Skills[i].Skill;
                    e.AISel.value = 1f;
                    break;
                }
            }
        }
    }

    private void DetermineBossValue(Player p, bool bRange, bool bCheckNeighbor)
    {
        // Skills with EnabledRange 1 are scored through DetermineGeneralValue and do not end the
        // loop, so several melee skills can update p in turn. The first ranged skill that has a
        // standing tile and passes the infection and curse checks sets value and skill outright
        // and ends the loop.
        for (int i = _turnUnit.DefSkilledChar.Skills.Length - 1; i >= 1; i--)
        {
            if (_turnUnit.DefSkilledChar.Skills[i].Skill.ConsumingMana > _turnUnit.Mana)
            {
                continue;
            }
            if (_turnUnit.DefSkilledChar.Skills[i].Skill.EnabledRange == 1)
            {
                DetermineGeneralValue(p, _turnUnit.DefSkilledChar.Skills[i].Skill, bRange);
            }
            else if (FindRangeSkillPos(p, _turnUnit.DefSkilledChar.Skills[i].Skill, bRange, bCheckNeighbor))
            {
                int targetCount = (_turnUnit.DefSkilledChar.Skills[i].Skill.IsMassEffect ? CountPlayersInRange(p, _turnUnit.DefSkilledChar.Skills[i].Skill) : 1);
                bool bInfection = false;
                SkillEffect[] effects = _turnUnit.DefSkilledChar.Skills[i].Skill.Effects;
                foreach (SkillEffect skillEffect in effects)
                {
                    if (skillEffect.Kind == SkillEffect.Category.kInfection)
                    {
                        bInfection = true;
                        break;
                    }
                }
                if (bInfection && p.IsInfected)
                {
                    continue;
                }
                if (_turnUnit.DefSkilledChar.Skills[i].Skill.Effects[0].Kind == SkillEffect.Category.kCurse)
                {
                    if (p.IsCursed)
                    {
                        continue;
                    }
                }
                p.AISel.skill = _turnUnit.DefSkilledChar.Skills[i].Skill;
                int attackPoint = SkillHelper.GetAttackPoint(_turnUnit.DefSkilledChar.Skills[i].Skill, _turnUnit, p, 0);
                int percentage = SkillHelper.GetPercentage(_turnUnit.DefSkilledChar.Skills[i].Skill, _turnUnit, p, 2, false, false);
                p.AISel.value = attackPoint * percentage * 0.01f * targetCount;
                break;
            }
        }
    }

    private void FindMovePosWithoutAttack(UnitInfo unit, bool bRange)
    {
        // Scans every movable tile (in range when bRange) for the one nearest unit by squared
        // distance. Only tiles strictly nearer than the acting unit already is are accepted; if
        // none is, unit.AISel.pos is left as it was, which callers test as x == -1.
        Vector2 pos = new Vector2(_turnUnit.PosX, _turnUnit.PosY);
        Vector2 targetPos = new Vector2(unit.PosX, unit.PosY);
        float minDist = (pos - targetPos).sqrMagnitude;
        for (int j = 0; j < _field.MapHeight; j++)
        {
            for (int i = 0; i < _field.MapWidth; i++)
            {
                if (IsMovable(i, j, bRange))
                {
                    pos = new Vector2(i, j);
                    float dist = (pos - targetPos).sqrMagnitude;
                    if (dist < minDist)
                    {
                        unit.AISel.pos = new Position(i, j);
                        minDist = dist;
                    }
                }
            }
        }
    }

    private Skill FindMostPowerfulSkill(UnitInfo unit)
    {
        // Picks the affordable pure-attack skill with the highest attack point against unit, slot
        // 0 included. Ties keep the earlier slot, and null comes back when no skill scores above
        // 0.
        Skill result = null;
        int maxAttackPoint = 0;
        DefSkilledChar.DefSkillRef[] skills = _turnUnit.DefSkilledChar.Skills;
        foreach (DefSkilledChar.DefSkillRef defSkillRef in skills)
        {
            if (defSkillRef.Skill.ConsumingMana <= _turnUnit.Mana && SkillHelper.IsPureAttackable(defSkillRef.Skill))
            {
                int attackPoint = SkillHelper.GetAttackPoint(defSkillRef.Skill, _turnUnit, unit, 0);
                if (attackPoint > maxAttackPoint)
                {
                    result = defSkillRef.Skill;
                    maxAttackPoint = attackPoint;
                }
            }
        }
        return result;
    }

    private bool MoveGeneral(Enemy me)
    {
        // Melee AI, returning true only when a path was started. The AI category gates the turn
        // first: kRange sleeps until a player enters its range, kGuard limits standing tiles to
        // the range around its guarded ally, and kWait stays put while all of its conditions hold.
        FindAllReaches(false);
        bool bRange = false;
        Enemy enemy = null;
        if (me.AI.AI == EnemyAI.Category.kRange)
        {
            if (!me.IsAwoken)
            {
                if (!IsTherePlayerInRange(me))
                {
                    return false;
                }
                // Once awake, the unit skips the range check on later turns.
                me.IsAwoken = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kGuard)
        {
            enemy = FindEnemy(me.AI.ObjID);
            if (enemy != null)
            {
                // Runs after FindAllReaches; bRange then makes every later tile test also require
                // IsInRange against this area.
                _field.FindRangeReach(enemy.PosX, enemy.PosY, me.AI.Range);
                bRange = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kWait && _turnCount < me.AI.TurnCount && me.HP == me.GetCurrentAbility(Ability.Kind.kHitPoint) && CountPlayersInRange(me.PosX, me.PosY, 5) == 0)
        {
            // kWait stays idle while _turnCount is below AI.TurnCount, HP is full and no player is
            // within Manhattan distance 5; if any one of these fails, it acts this turn.
            return false;
        }
        Player player = null;
        // Non-pursuit units score every player with their strongest pure attack and take the
        // highest value; pursuit units skip this and go straight to their chosen target.
        if (me.AI.AI != EnemyAI.Category.kPursuit)
        {
            foreach (Player p in _players)
            {
                p.AISel.Clear();
                Skill skill = FindMostPowerfulSkill(p);
                if (skill != null)
                {
                    DetermineGeneralValue(p, skill, bRange);
                }
            }
            // The strict comparison against NegativeInfinity means a player with no scored tile is
            // never picked, and ties keep the earlier player.
            float maxValue = float.NegativeInfinity;
            foreach (Player p in _players)
            {
                if (maxValue < p.AISel.value)
                {
                    maxValue = p.AISel.value;
                    player = p;
                }
            }
        }
        if (player == null)
        {
            if (me.AI.AI == EnemyAI.Category.kPursuit)
            {
                // Pursuit fallback chain: attack the pursuit target from an adjacent tile, else
                // walk closer to it, else attack the nearest player, else stay on the current
                // tile.
                player = FindPursuitPlayer(me, false);
                player.AISel.Clear();
                Skill skill = FindMostPowerfulSkill(player);
                if (skill != null)
                {
                    DetermineGeneralValue(player, skill, bRange);
                }
                if (player.AISel.pos.x == -1)
                {
                    FindMovePosWithoutAttack(player, bRange);
                    if (player.AISel.pos.x == -1)
                    {
                        player = FindNearestPlayer(me);
                        player.AISel.Clear();
                        skill = FindMostPowerfulSkill(player);
                        if (skill != null)
                        {
                            DetermineGeneralValue(player, skill, bRange);
                        }
                        if (player.AISel.pos.x == -1)
                        {
                            player.AISel.pos = new Position(_turnUnit.PosX, _turnUnit.PosY);
                        }
                    }
                }
            }
            else if (me.AI.AI != EnemyAI.Category.kGuard || (me.AI.AI == EnemyAI.Category.kGuard && enemy != null && enemy.IsAwoken))
            {
                // Units that can attack nobody walk toward the nearest player. A guard does so
                // only while its guarded ally exists and is awake; otherwise player stays null and
                // the unit does not move.
                player = FindNearestPlayer(me);
                player.AISel.Clear();
                FindMovePosWithoutAttack(player, bRange);
                if (player.AISel.pos.x == -1)
                {
                    player.AISel.pos = new Position(_turnUnit.PosX, _turnUnit.PosY);
                }
            }
        }
        if (player != null)
        {
            // _targetUnit and _selectedSkill are set even when the unit stays put, so
            // OnUpdateStart can still go to skill choice if a skill was found.
            _targetUnit = player;
            _selectedSkill = player.AISel.skill;
            if (!IsCurrentPos(player.AISel.pos.x, player.AISel.pos.y))
            {
                // The path is computed before ChangePosition, and OnUpdateMove then reads it
                // through DoesHaveMorePathToGo and GetCurrentTargetPos.
                _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y);
                ChangePosition(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y, false);
                return true;
            }
        }
        return false;
    }

    private bool MoveRange(Enemy me)
    {
        // Ranged AI: the same gating as MoveGeneral, then each player is scored by
        // DetermineRangeValue with tiles next to any player excluded. With no scorable player, a
        // non-guard walks toward the nearest player and a guard does nothing.
        FindAllReaches(false);
        bool bRange = false;
        if (me.AI.AI == EnemyAI.Category.kRange)
        {
            if (!me.IsAwoken)
            {
                if (!IsTherePlayerInRange(me))
                {
                    return false;
                }
                me.IsAwoken = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kGuard)
        {
            Enemy enemy = FindEnemy(me.AI.ObjID);
            if (enemy != null)
            {
                _field.FindRangeReach(enemy.PosX, enemy.PosY, me.AI.Range);
                bRange = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kWait && _turnCount < me.AI.TurnCount && me.HP == me.GetCurrentAbility(Ability.Kind.kHitPoint) && CountPlayersInRange(me.PosX, me.PosY, 5) == 0)
        {
            return false;
        }
        Player player = null;
        foreach (Player p in _players)
        {
            p.AISel.Clear();
            DetermineRangeValue(p, bRange, true);
        }
        float maxValue = float.NegativeInfinity;
        foreach (Player p in _players)
        {
            if (maxValue < p.AISel.value)
            {
                maxValue = p.AISel.value;
                player = p;
            }
        }
        if (player == null)
        {
            if (me.AI.AI != EnemyAI.Category.kGuard)
            {
                player = FindNearestPlayer(me);
                player.AISel.Clear();
                FindMovePosWithoutAttack(player, bRange);
            }
            if (player != null && player.AISel.pos.x == -1)
            {
                // Falls back to the current tile when no closer tile exists, so the target is
                // still set for this turn.
                player.AISel.pos = new Position(_turnUnit.PosX, _turnUnit.PosY);
            }
        }
        if (player != null)
        {
            _targetUnit = player;
            _selectedSkill = player.AISel.skill;
            if (!IsCurrentPos(player.AISel.pos.x, player.AISel.pos.y))
            {
                _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y);
                ChangePosition(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y, false);
                return true;
            }
        }
        return false;
    }

    private bool MoveWizard(Enemy me)
    {
        // Magic AI: a first pass considers only pure attacks and infection skills, and only if it
        // scores nobody does a second pass try the remaining skills. Both passes reject tiles next
        // to players.
        FindAllReaches(false);
        bool bRange = false;
        if (me.AI.AI == EnemyAI.Category.kRange)
        {
            if (!me.IsAwoken)
            {
                if (!IsTherePlayerInRange(me))
                {
                    return false;
                }
                me.IsAwoken = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kGuard)
        {
            Enemy enemy = FindEnemy(me.AI.ObjID);
            if (enemy != null)
            {
                _field.FindRangeReach(enemy.PosX, enemy.PosY, me.AI.Range);
                bRange = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kWait && _turnCount < me.AI.TurnCount && me.HP == me.GetCurrentAbility(Ability.Kind.kHitPoint) && CountPlayersInRange(me.PosX, me.PosY, 5) == 0)
        {
            return false;
        }
        Player player = null;
        foreach (Player p in _players)
        {
            p.AISel.Clear();
            DetermineWizardValue(p, bRange, true, true);
        }
        float maxValue = float.NegativeInfinity;
        foreach (Player p in _players)
        {
            if (maxValue < p.AISel.value)
            {
                maxValue = p.AISel.value;
                player = p;
            }
        }
        if (player == null)
        {
            foreach (Player p in _players)
            {
                p.AISel.Clear();
                DetermineWizardValue(p, bRange, true, false);
            }
            maxValue = float.NegativeInfinity;
            foreach (Player p in _players)
            {
                if (maxValue < p.AISel.value)
                {
                    maxValue = p.AISel.value;
                    player = p;
                }
            }
            if (player == null)
            {
                if (me.AI.AI != EnemyAI.Category.kGuard)
                {
                    player = FindNearestPlayer(me);
                    player.AISel.Clear();
                    FindMovePosWithoutAttack(player, bRange);
                }
                if (player != null && player.AISel.pos.x == -1)
                {
                    player.AISel.pos = new Position(_turnUnit.PosX, _turnUnit.PosY);
                }
            }
        }
        if (player != null)
        {
            _targetUnit = player;
            _selectedSkill = player.AISel.skill;
            if (!IsCurrentPos(player.AISel.pos.x, player.AISel.pos.y))
            {
                _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y);
                ChangePosition(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y, false);
                return true;
            }
        }
        return false;
    }

    private bool MoveHealer(Enemy me)
    {
        // Healer AI scores allies instead of players: first only standing tiles not next to a
        // player, then, if nobody qualifies, any standing tile. With no heal or cure target it
        // walks toward the nearest other enemy, and with none it does not move.
        FindAllReaches(false);
        bool bRange = false;
        if (me.AI.AI == EnemyAI.Category.kRange)
        {
            if (!me.IsAwoken)
            {
                if (!IsTherePlayerInRange(me))
                {
                    return false;
                }
                me.IsAwoken = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kGuard)
        {
            Enemy enemy = FindEnemy(me.AI.ObjID);
            if (enemy != null)
            {
                _field.FindRangeReach(enemy.PosX, enemy.PosY, me.AI.Range);
                bRange = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kWait && _turnCount < me.AI.TurnCount && me.HP == me.GetCurrentAbility(Ability.Kind.kHitPoint) && CountPlayersInRange(me.PosX, me.PosY, 5) == 0)
        {
            return false;
        }
        Enemy target = null;
        foreach (Enemy e in _enemies)
        {
            e.AISel.Clear();
            DetermineHealerValue(e, bRange, true);
        }
        float maxValue = float.NegativeInfinity;
        foreach (Enemy e in _enemies)
        {
            if (maxValue < e.AISel.value)
            {
                maxValue = e.AISel.value;
                target = e;
            }
        }
        if (target == null)
        {
            foreach (Enemy e in _enemies)
            {
                e.AISel.Clear();
                DetermineHealerValue(e, bRange, false);
            }
            maxValue = float.NegativeInfinity;
            foreach (Enemy e in _enemies)
            {
                if (maxValue < e.AISel.value)
                {
                    maxValue = e.AISel.value;
                    target = e;
                }
            }
        }
        if (target == null)
        {
            target = FindNearestEnemy(me);
            if (target != null)
            {
                target.AISel.Clear();
                FindMovePosWithoutAttack(target, bRange);
                if (target.AISel.pos.x == -1)
                {
                    target.AISel.pos = new Position(_turnUnit.PosX, _turnUnit.PosY);
                }
            }
        }
        if (target != null)
        {
            _targetUnit = target;
            _selectedSkill = target.AISel.skill;
            if (!IsCurrentPos(target.AISel.pos.x, target.AISel.pos.y))
            {
                _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, target.AISel.pos.x, target.AISel.pos.y);
                ChangePosition(_turnUnit.PosX, _turnUnit.PosY, target.AISel.pos.x, target.AISel.pos.y, false);
                return true;
            }
        }
        return false;
    }

    private bool MoveBoss(Enemy me)
    {
        // Boss AI: one pass over all players with DetermineBossValue, allowing tiles next to
        // players, then the same fallback as MoveRange.
        FindAllReaches(false);
        bool bRange = false;
        if (me.AI.AI == EnemyAI.Category.kRange)
        {
            if (!me.IsAwoken)
            {
                if (!IsTherePlayerInRange(me))
                {
                    return false;
                }
                me.IsAwoken = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kGuard)
        {
            Enemy enemy = FindEnemy(me.AI.ObjID);
            if (enemy != null)
            {
                _field.FindRangeReach(enemy.PosX, enemy.PosY, me.AI.Range);
                bRange = true;
            }
        }
        else if (me.AI.AI == EnemyAI.Category.kWait && _turnCount < me.AI.TurnCount && me.HP == me.GetCurrentAbility(Ability.Kind.kHitPoint) && CountPlayersInRange(me.PosX, me.PosY, 5) == 0)
        {
            return false;
        }
        Player player = null;
        foreach (Player p in _players)
        {
            p.AISel.Clear();
            DetermineBossValue(p, bRange, false);
        }
        float maxValue = float.NegativeInfinity;
        foreach (Player p in _players)
        {
            if (maxValue < p.AISel.value)
            {
                maxValue = p.AISel.value;
                player = p;
            }
        }
        if (player == null)
        {
            if (me.AI.AI != EnemyAI.Category.kGuard)
            {
                player = FindNearestPlayer(me);
                player.AISel.Clear();
                FindMovePosWithoutAttack(player, bRange);
            }
            if (player != null && player.AISel.pos.x == -1)
            {
                player.AISel.pos = new Position(_turnUnit.PosX, _turnUnit.PosY);
            }
        }
        if (player != null)
        {
            _targetUnit = player;
            _selectedSkill = player.AISel.skill;
            if (!IsCurrentPos(player.AISel.pos.x, player.AISel.pos.y))
            {
                _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y);
                ChangePosition(_turnUnit.PosX, _turnUnit.PosY, player.AISel.pos.x, player.AISel.pos.y, false);
                return true;
            }
        }
        return false;
    }

    private void SetSkillTargets()
    {
        // Marks the area the selected skill affects, then fills _skillTargets with the main target
        // first, followed by every other player inside an attack area or every other enemy inside
        // a buff area.
        _field.Clear();
        bool bAttack = SkillHelper.IsAttackable(_selectedSkill);
        if (bAttack)
        {
            SkillEffectDirAttack skillEffectDirAttack = _selectedSkill.Effects[0] as SkillEffectDirAttack;
            if (skillEffectDirAttack == null)
            {
                // Non-directional attacks: circular ones centre on the attacker with EnabledRange,
                // and the others centre on the target with SkillRange.
                if (!(_selectedSkill.Effects[0] is SkillEffectCircularAttack))
                {
                    _field.FindSkillRange(_skillTarget.PosX, _skillTarget.PosY, _selectedSkill.SkillRange, 0, BattleField.ReachFlag.kAttackable);
                }
                else
                {
                    _field.FindCircularSkillRange(_turnUnit.PosX, _turnUnit.PosY, _selectedSkill.EnabledRange, 0, BattleField.ReachFlag.kAttackable);
                }
            }
            else
            {
                DirDefs.CharDir dir = DirDefs.GetDir(_turnUnit.PosX, _turnUnit.PosY, _skillTarget.PosX, _skillTarget.PosY);
                // A kLength result from GetDir is treated as no usable direction, so the unit's
                // current facing is used instead.
                if (dir == DirDefs.CharDir.kLength)
                {
                    Debug.Log("Wrong direction detected: " + _turnUnit.PosX + " " + _turnUnit.PosY + " " + _skillTarget.PosX + " " + _skillTarget.PosY);
                    dir = _turnUnit.ArmedVehicleController.CurrentDir;
                }
                _field.FindAttackableReach(_turnUnit.PosX, _turnUnit.PosY, skillEffectDirAttack.Distance, dir);
            }
        }
        else
        {
            _field.FindBuffableReach(_skillTarget.PosX, _skillTarget.PosY, _selectedSkill.SkillRange, 0);
        }
        // The main target is added first and unconditionally; the area scans below exclude it by
        // reference so it is not added twice.
        _skillTargets.Add(_skillTarget);
        if (bAttack)
        {
            foreach (Player player in _players)
            {
                if (player != _skillTarget && _field.IsAttackable(player.PosX, player.PosY))
                {
                    _skillTargets.Add(player);
                }
            }
            return;
        }
        foreach (Enemy enemy in _enemies)
        {
            if (enemy != _skillTarget && _field.IsBuffable(enemy.PosX, enemy.PosY))
            {
                _skillTargets.Add(enemy);
            }
        }
    }

    private void CheckPlayerCounter()
    {
        // Only player targets can counter. The threshold here is clamped at 0: target quickness 40
        // against the attacker's 80 gives 20 - 4 = 16, and 20 against 300 gives -8, raised to 0.
        if (_skillTarget is Enemy)
        {
            return;
        }
        _bEnableCounter = true;
        int counterThreshold = 20 + (_skillTarget.GetCurrentAbility(Ability.Kind.kQuickness) - _turnUnit.GetCurrentAbility(Ability.Kind.kQuickness)) / 10;
        counterThreshold = Mathf.Max(0, counterThreshold);
        if (_skillTarget.SequenceValue < counterThreshold)
        {
            _bEnableCounter = false;
        }
        else if (!SkillHelper.IsAttackable(_selectedSkill))
        {
            _bEnableCounter = false;
        }
        else if (SkillHelper.IsNoCounterSkill(_selectedSkill))
        {
            _bEnableCounter = false;
        }
        else if ((Mathf.Abs(_skillTarget.PosX - _turnUnit.PosX) > 1 || Mathf.Abs(_skillTarget.PosY - _turnUnit.PosY) > 1) || (Mathf.Abs(_skillTarget.PosX - _turnUnit.PosX) == 1 && Mathf.Abs(_skillTarget.PosY - _turnUnit.PosY) == 1))
        {
            // Counters need the attacker orthogonally adjacent; being more than one tile away on
            // either axis, or diagonal, disables them.
            _bEnableCounter = false;
        }
        else if (_skillTarget.DefSkilledChar.Skills[0].Skill.DisabledRange >= 1)
        {
            // A target whose first skill cannot reach distance 1 (DisabledRange 1 or more) cannot
            // counter.
            _bEnableCounter = false;
        }
        if (_bEnableCounter)
        {
            // The threshold becomes the counter's TP cost; OnUpdateConfirmSkill resets it to 0 if
            // the player declines.
            _counterTPConsumed = counterThreshold;
        }
    }

    private void OnCounterEvadeButton(int index)
    {
        // Index 0 chooses counter and any other index chooses evade; BattleInfoController is
        // notified only when the choice actually changes.
        bool bOldCounter = _bCounter;
        if (index == 0)
        {
            _bCounter = true;
        }
        else
        {
            _bCounter = false;
        }
        if (bOldCounter != _bCounter)
        {
            BattleInfoController.Instance.ChangeCounterState(_bCounter);
        }
    }

    private void OnUpdateReady()
    {
        // Applies ongoing magical effects once per turn before any decision; the unit may die from
        // them, which OnUpdateStart checks.
        _turnUnit.UpdateMagicalEffects();
        OnUpdateInternal = OnUpdateStart;
    }

    private void OnUpdateStart()
    {
        // Decisions wait until any non-looping animation has finished.
        if (_turnUnit.ArmedVehicleController.AniController.IsPlayingNoLoop())
        {
            return;
        }
        // A unit at 0 HP stops its update chain here without calling CompleteTurn.
        if (_turnUnit.HP == 0)
        {
            OnUpdateInternal = null;
            return;
        }
        if (!(_turnUnit is Enemy me))
        {
            Debug.Log("Who am I? I'm not an enemy?");
            CompleteTurn(true);
            return;
        }
        // Any EnemyType not listed uses the melee logic in MoveGeneral.
        bool bMoved = me.EnemyType switch
        {
            (int)AppHelper.EnemyType.kRanger => MoveRange(me), 
            (int)AppHelper.EnemyType.kMagicalAttacker => MoveWizard(me), 
            (int)AppHelper.EnemyType.kHealer => MoveHealer(me), 
            (int)AppHelper.EnemyType.kEternal => MoveBoss(me), 
            _ => MoveGeneral(me), 
        };
        // Without movement, the turn ends when no skill was chosen; otherwise the unit acts from
        // its current tile.
        if (bMoved)
        {
            CameraController.Instance.TargetTransform = _turnUnit.ArmedVehicleController.Transform;
            OnUpdateInternal = OnUpdateMove;
        }
        else if (_selectedSkill == null)
        {
            CompleteTurn(true);
        }
        else
        {
            OnUpdateInternal = OnUpdateDecideSkill;
        }
    }

    private void OnUpdateDecidePosition()
    {
        // Picks the movable tile nearest _targetUnit by squared distance in a row-by-row scan,
        // with no guard range applied. Ties keep the first tile found, and (0, 0) is used if no
        // tile is movable; the move then starts.
        Position pos = new Position(0, 0);
        Vector2 targetPos = new Vector2(_targetUnit.PosX, _targetUnit.PosY);
        float minDist = float.PositiveInfinity;
        for (int i = 0; i < _field.MapHeight; i++)
        {
            for (int j = 0; j < _field.MapWidth; j++)
            {
                if (_field.IsMovable(j, i))
                {
                    Vector2 tilePos = new Vector2(j, i);
                    float dist = (tilePos - targetPos).sqrMagnitude;
                    if (dist < minDist)
                    {
                        pos = new Position(j, i);
                        minDist = dist;
                    }
                }
            }
        }
        _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, pos.x, pos.y);
        ChangePosition(_turnUnit.PosX, _turnUnit.PosY, pos.x, pos.y, false);
        CameraController.Instance.TargetTransform = _turnUnit.ArmedVehicleController.Transform;
        OnUpdateInternal = OnUpdateMove;
    }

    private void OnUpdateMove()
    {
        if (_turnUnit.ArmedVehicleController.IsMoving)
        {
            return;
        }
        // Each pass takes the next path tile, faces it and starts a run; later calls return early
        // until that step's movement finishes.
        if (_field.DoesHaveMorePathToGo())
        {
            Position currentTargetPos = _field.GetCurrentTargetPos();
            // Facing defaults to kNorth, which also covers a step to a larger y. The +0.5 offsets
            // aim at the tile centre, with map y on the world z axis.
            DirDefs.CharDir dir = DirDefs.CharDir.kNorth;
            if (_turnUnit.PosX < currentTargetPos.x)
            {
                dir = DirDefs.CharDir.kEast;
            }
            else if (_turnUnit.PosX > currentTargetPos.x)
            {
                dir = DirDefs.CharDir.kWest;
            }
            else if (_turnUnit.PosY > currentTargetPos.y)
            {
                dir = DirDefs.CharDir.kSouth;
            }
            _turnUnit.ArmedVehicleController.ChangeDir(dir);
            _turnUnit.ArmedVehicleController.SetTargetPos(new Vector3(currentTargetPos.x + 0.5f, 0f, currentTargetPos.y + 0.5f), true, 0f);
            _turnUnit.ArmedVehicleController.AniController.SetAnimation("Run");
            return;
        }
        _turnUnit.ArmedVehicleController.AniController.SetAnimation("Idle");
        CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
        // Skill reach is recomputed from the new tile, and the turn goes on to a skill only if the
        // target is now inside it.
        FindSkillReaches(_turnUnit.PosX, _turnUnit.PosY);
        if (_field.IsAttackable(_targetUnit.PosX, _targetUnit.PosY) || _field.IsBuffable(_targetUnit.PosX, _targetUnit.PosY))
        {
            OnUpdateInternal = OnUpdateDecideSkill;
        }
        else
        {
            CompleteTurn(false);
        }
    }

    private void OnUpdateDecideSkill()
    {
        if (_selectedSkill == null)
        {
            CompleteTurn(false);
            return;
        }
        _skillTarget = _targetUnit;
        // Read before SetSkillTargets calls _field.Clear() and repaints the field for the skill
        // area.
        int terrainCBRatio = _field.GetAttackRange(_targetUnit.PosX, _targetUnit.PosY);
        SetSkillTargets();
        bool bPlayerTarget = _targetUnit is Player;
        if (bPlayerTarget)
        {
            CheckPlayerCounter();
            // Evade cost mirrors the counter threshold with the attacker's quickness lead: 60
            // against 40 gives 20 + 2 = 22, never below 0.
            int evadeCost = 20 + (_turnUnit.GetCurrentAbility(Ability.Kind.kQuickness) - _skillTarget.GetCurrentAbility(Ability.Kind.kQuickness)) / 10;
            evadeCost = Mathf.Max(0, evadeCost);
            CounterEvadeController.Instance.Show(!_bEnableCounter, evadeCost, _skillTarget.SequenceValue, OnCounterEvadeButton);
            // In the tutorial scene, reaching step 6 with a counter available shows dialog 9 and
            // advances to step 7, and the counter choice is always reset to false there.
            if (Application.loadedLevelName == "TutorialGame")
            {
                if (ImmortalCon.TutorialStep == 6 && _bEnableCounter)
                {
                    TGSManager.Instance.ShowDialog(9);
                    ImmortalCon.TutorialStep = 7;
                }
                _bCounter = false;
            }
        }
        BattleInfoController.Instance.Show(true, _turnUnit, _targetUnit, terrainCBRatio, false, _bEnableCounter);
        BattleInfoController.Instance.SetSkill(_selectedSkill);
        // Player targets get a confirm button so the player can pick counter or evade first; enemy
        // targets get no buttons and a panel that hides itself.
        if (bPlayerTarget)
        {
            SetFieldButton(true, false, false, false);
        }
        else
        {
            BattleInfoController.Instance.SetAutoDisappear();
            SetFieldButton(false, false, false, false);
        }
        OnUpdateInternal = OnUpdateConfirmSkill;
    }

    private void OnUpdateConfirmSkill()
    {
        // Runs each frame until the battle-info panel reports no selected skill, then readies the
        // skill, resets the effect index and hands off to OnUpdateFocusing, with OnUpdatePlaySkill
        // queued after it. In the tutorial, steps 7 and 8 each show their next dialog only once
        // the advice box has closed.
        if (Application.loadedLevelName == "TutorialGame")
        {
            if (ImmortalCon.TutorialStep == 7 && !AdviceBoxController.Instance.IsPresent)
            {
                TGSManager.Instance.ShowDialog(10);
                ImmortalCon.TutorialStep = 8;
            }
            else if (ImmortalCon.TutorialStep == 8 && !AdviceBoxController.Instance.IsPresent)
            {
                TGSManager.Instance.ShowDialog(11);
                ImmortalCon.TutorialStep = 9;
            }
        }
        // Button index 1 confirms: the panels close, TP is charged only for a chosen counter, and
        // a counter happens only if it was also allowed.
        if (_selectedFieldButtonIndex == 1)
        {
            SetFieldButton(false, false, false, false);
            CounterEvadeController.Instance.Show(false, 0, 0, null);
            BattleInfoController.Instance.Show(false, null, null, 0, false, false);
            if (!_bCounter)
            {
                _counterTPConsumed = 0;
            }
            _bCounter = _bCounter && _bEnableCounter;
        }
        if (BattleInfoController.Instance.SelectedSkill == null)
        {
            _selectedSkill.Ready();
            _currentSkillEffect = 0;
            CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
            OnUpdateInternal = OnUpdateFocusing;
            _onUpdateInternalTemp = OnUpdatePlaySkill;
        }
    }
}
