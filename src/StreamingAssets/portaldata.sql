-- minifight game database (StreamingAssets/portaldata.db), built with: sqlite3 portaldata.db < portaldata.sql
-- Column types follow the readers: GetInteger -> INTEGER, GetDouble -> REAL, GetString -> TEXT; no NULLs.
-- Lists are comma-separated integers. Tables ending in 2 are read when config itempay=1.
BEGIN TRANSACTION;
DROP TABLE IF EXISTS Hero; DROP TABLE IF EXISTS Hero2; DROP TABLE IF EXISTS Skill; DROP TABLE IF EXISTS Skill2;
DROP TABLE IF EXISTS Monster; DROP TABLE IF EXISTS Monster2; DROP TABLE IF EXISTS Equip; DROP TABLE IF EXISTS Equip2;
DROP TABLE IF EXISTS Floor; DROP TABLE IF EXISTS Floor2; DROP TABLE IF EXISTS FloorSpecial; DROP TABLE IF EXISTS Dialogue;
DROP TABLE IF EXISTS DialogueSpecial; DROP TABLE IF EXISTS RandomTalk; DROP TABLE IF EXISTS Tips; DROP TABLE IF EXISTS Tips2;
DROP TABLE IF EXISTS Pet; DROP TABLE IF EXISTS AttributeShop; DROP TABLE IF EXISTS Top; DROP TABLE IF EXISTS Name; DROP TABLE IF EXISTS WrongName;

-- Heroes: ID 1..3 in this order (Player reads herolist[id-1]). Skill = normal attack, active skill, two passives.
-- Hero 1 is given to a new profile; Price is in diamonds (savedata.coin).
CREATE TABLE Hero (ID INTEGER, Name TEXT, OriginalHp INTEGER, OriginalAtt INTEGER, OriginalDef INTEGER, Hp INTEGER, Att INTEGER, Def INTEGER, Price INTEGER, AttCD REAL, Skill TEXT);
INSERT INTO Hero VALUES
(1,'战士',400,40,8,40,6,2,0,1.0,'1,2,3,4'),
(2,'游侠',300,50,5,30,8,1,20,1.2,'5,6,7,8'),
(3,'法师',260,55,4,26,9,1,40,1.5,'9,10,11,12');
CREATE TABLE Hero2 (ID INTEGER, Name TEXT, OriginalHp INTEGER, OriginalAtt INTEGER, OriginalDef INTEGER, Hp INTEGER, Att INTEGER, Def INTEGER, HpAwake INTEGER, AttAwake INTEGER, DefAwake INTEGER, Price INTEGER, AttCD REAL, Skill TEXT);
INSERT INTO Hero2 VALUES
(1,'战士',400,40,8,40,6,2,300,30,10,0,1.0,'1,2,3,4'),
(2,'游侠',300,50,5,30,8,1,240,40,6,200,1.2,'5,6,7,8'),
(3,'法师',260,55,4,26,9,1,200,45,5,400,1.5,'9,10,11,12');

-- Skills. Type = SkillType: NORMAL 0, STUN 1, HEALTH 2, DEF01 3, DEF02 4, ATT 5, ATTSPEED 6, HP 7, CRITAL 8.
-- Anim = Animator trigger and state: hero normal attack 'Attack' (clip event Player.attack(1)), hero skill 'Skill'
-- (Player.attack(2)), monster attack 'MonsterAttack' (eventRecieve.attack()); passives have no Anim/Fx.
-- Fx = Resources mini/fx/<Fx>. Weapon '0' = no projectile (hit applied at once). Price, Att, Att2: 20 levels.
-- Skill prices are diamonds; Skill2 prices: levels 0-9 gold, 10-19 diamonds (skillUI).
CREATE TABLE Skill (ID INTEGER, Name TEXT, Des TEXT, Type INTEGER, SkillNumType INTEGER, SkillNumType2 INTEGER, Anim TEXT, Fx TEXT, Price TEXT, Att TEXT, Att2 TEXT, OffsetY REAL, CD REAL, Pic TEXT, Weapon TEXT);
INSERT INTO Skill VALUES
(1,'重斩','普通攻击，造成{0}%攻击力的伤害。',0,1,0,'Attack','hit01','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill01','0'),
(2,'震地击','猛击地面，造成{0}%攻击力的伤害，并使敌人眩晕{1}秒。',1,1,0,'Skill','skill01','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','150,160,170,180,190,200,210,220,230,240,250,260,270,280,290,300,310,320,330,340','2,2,2,2,2,3,3,3,3,3,3,3,3,3,3,4,4,4,4,4',1.0,8.0,'skill02','0'),
(3,'坚韧体魄','永久提升{0}点生命值。',7,0,0,'','','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','50,100,150,200,250,300,350,400,450,500,550,600,650,700,750,800,850,900,950,1000','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill03','0'),
(4,'格挡','受到攻击时有50%几率格挡{0}%的伤害。',4,1,0,'','','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40,42,44,46,48','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill04','0'),
(5,'快箭','普通攻击，造成{0}%攻击力的伤害。',0,1,0,'Attack','hit02','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill05','0'),
(6,'箭雨','射出漫天箭雨，造成{0}%攻击力的伤害。',0,1,0,'Skill','skill02','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','200,215,230,245,260,275,290,305,320,335,350,365,380,395,410,425,440,455,470,485','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,10.0,'skill06','0'),
(7,'疾风','永久提升{0}%攻击速度。',6,1,0,'','','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40,42','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill07','0'),
(8,'致命一击','普通攻击有50%几率暴击，额外造成{0}%的伤害。',8,1,0,'','','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','20,25,30,35,40,45,50,55,60,65,70,75,80,85,90,95,100,105,110,115','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill08','0'),
(9,'火球','普通攻击，造成{0}%攻击力的伤害。',0,1,0,'Attack','hit03','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill09','0'),
(10,'治愈之光','圣光治愈全体英雄，恢复{0}%攻击力的生命值。',2,1,0,'Skill','skill03','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','80,86,92,98,104,110,116,122,128,134,140,146,152,158,164,170,176,182,188,194','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.1,12.0,'skill10','0'),
(11,'奥术强化','永久提升{0}点攻击力。',5,0,0,'','','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','5,10,15,20,25,30,35,40,45,50,55,60,65,70,75,80,85,90,95,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill11','0'),
(12,'魔法护盾','永久提升{0}点防御力。',3,0,0,'','','2,2,3,3,4,4,5,5,6,6,8,8,10,10,12,12,15,15,20,20','2,4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill12','0'),
(101,'撕咬','怪物攻击，造成{0}%攻击力的伤害。',0,1,0,'MonsterAttack','hit04','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill101','0'),
(102,'重击','首领攻击，造成{0}%攻击力的伤害。',0,1,0,'MonsterAttack','hit05','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0','120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill102','0');
CREATE TABLE Skill2 (ID INTEGER, Name TEXT, Des TEXT, Type INTEGER, SkillNumType INTEGER, SkillNumType2 INTEGER, Anim TEXT, Fx TEXT, Price TEXT, Att TEXT, Att2 TEXT, OffsetY REAL, CD REAL, Pic TEXT, Weapon TEXT);
INSERT INTO Skill2 VALUES
(1,'重斩','普通攻击，造成{0}%攻击力的伤害。',0,1,0,'Attack','hit01','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill01','0'),
(2,'震地击','猛击地面，造成{0}%攻击力的伤害，并使敌人眩晕{1}秒。',1,1,0,'Skill','skill01','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','150,160,170,180,190,200,210,220,230,240,250,260,270,280,290,300,310,320,330,340','2,2,2,2,2,3,3,3,3,3,3,3,3,3,3,4,4,4,4,4',1.0,8.0,'skill02','0'),
(3,'坚韧体魄','永久提升{0}点生命值。',7,0,0,'','','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','50,100,150,200,250,300,350,400,450,500,550,600,650,700,750,800,850,900,950,1000','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill03','0'),
(4,'格挡','受到攻击时有50%几率格挡{0}%的伤害。',4,1,0,'','','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40,42,44,46,48','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill04','0'),
(5,'快箭','普通攻击，造成{0}%攻击力的伤害。',0,1,0,'Attack','hit02','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill05','0'),
(6,'箭雨','射出漫天箭雨，造成{0}%攻击力的伤害。',0,1,0,'Skill','skill02','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','200,215,230,245,260,275,290,305,320,335,350,365,380,395,410,425,440,455,470,485','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,10.0,'skill06','0'),
(7,'疾风','永久提升{0}%攻击速度。',6,1,0,'','','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40,42','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill07','0'),
(8,'致命一击','普通攻击有50%几率暴击，额外造成{0}%的伤害。',8,1,0,'','','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','20,25,30,35,40,45,50,55,60,65,70,75,80,85,90,95,100,105,110,115','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill08','0'),
(9,'火球','普通攻击，造成{0}%攻击力的伤害。',0,1,0,'Attack','hit03','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill09','0'),
(10,'治愈之光','圣光治愈全体英雄，恢复{0}%攻击力的生命值。',2,1,0,'Skill','skill03','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','80,86,92,98,104,110,116,122,128,134,140,146,152,158,164,170,176,182,188,194','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.1,12.0,'skill10','0'),
(11,'奥术强化','永久提升{0}点攻击力。',5,0,0,'','','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','5,10,15,20,25,30,35,40,45,50,55,60,65,70,75,80,85,90,95,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill11','0'),
(12,'魔法护盾','永久提升{0}点防御力。',3,0,0,'','','100,200,300,400,500,700,900,1200,1500,2000,10,15,20,25,30,40,50,60,80,100','2,4,6,8,10,12,14,16,18,20,22,24,26,28,30,32,34,36,38,40','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',0.0,0.0,'skill12','0'),
(101,'撕咬','怪物攻击，造成{0}%攻击力的伤害。',0,1,0,'MonsterAttack','hit04','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0','100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill101','0'),
(102,'重击','首领攻击，造成{0}%攻击力的伤害。',0,1,0,'MonsterAttack','hit05','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0','120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120,120','0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0,0',1.0,0.0,'skill102','0');

-- Monsters. Boss: 0 normal, 1 little boss (middle of a special stage), 2 boss (floor boss and special-stage boss).
-- UsePrefab = ID (Resources mini/monster/<N>, mini/ui/boss<N>); floor bosses are loaded by ID, so ID = UsePrefab.
-- Idle state 'Idle', death trigger/state 'Die' (clip event eventRecieve.die()). Skill = attack skill ID (Anim 'MonsterAttack').
-- Stats: (Stat * floor * lvValue + OriginalStat) * difficulty. ID 27 is avoided (the code gives it no death clip).
CREATE TABLE Monster (ID INTEGER, Name TEXT, OriginalHp INTEGER, OriginalAtt INTEGER, OriginalDef INTEGER, Hp INTEGER, Att INTEGER, Def INTEGER, Idle TEXT, Die TEXT, Skill INTEGER, AttCD REAL, Exp INTEGER, lvValue REAL, "Drop" INTEGER, Boss INTEGER, UsePrefab INTEGER);
INSERT INTO Monster VALUES
(1,'史莱姆',60,15,2,10,2,1,'Idle','Die',101,2.0,2,1.0,1,0,1),
(2,'野狼',70,15,2,10,2,1,'Idle','Die',101,2.0,2,1.0,1,0,2),
(3,'哥布林',75,15,2,10,2,1,'Idle','Die',101,2.0,2,1.0,1,0,3),
(4,'毒蘑菇',65,15,2,10,2,1,'Idle','Die',101,2.0,2,1.0,1,0,4),
(5,'骷髅兵',120,25,5,12,3,1,'Idle','Die',101,2.0,3,1.0,1,0,5),
(6,'吸血蝙蝠',100,25,5,12,3,1,'Idle','Die',101,2.0,3,1.0,1,0,6),
(7,'石头人',140,25,5,12,3,1,'Idle','Die',101,2.0,3,1.0,1,0,7),
(8,'沙漠蝎',110,25,5,12,3,1,'Idle','Die',101,2.0,3,1.0,1,0,8),
(9,'火焰精灵',180,40,8,14,3,2,'Idle','Die',101,2.0,4,1.0,1,0,9),
(10,'冰霜巨魔',220,40,8,14,3,2,'Idle','Die',101,2.0,4,1.0,1,0,10),
(11,'暗影刺客',170,40,8,14,3,2,'Idle','Die',101,2.0,4,1.0,1,0,11),
(12,'地狱犬',200,40,8,14,3,2,'Idle','Die',101,2.0,4,1.0,1,0,12),
(13,'哥布林队长',400,30,6,30,3,1,'Idle','Die',101,2.5,8,1.0,0,1,13),
(14,'骷髅将军',600,30,6,30,3,1,'Idle','Die',101,2.5,8,1.0,0,1,14),
(15,'熔岩魔像',800,30,6,30,3,1,'Idle','Die',101,2.5,8,1.0,0,1,15),
(16,'树精长老',500,30,5,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,16),
(17,'哥布林酋长',550,30,5,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,17),
(18,'骷髅王',800,45,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,18),
(19,'蝎子女王',850,45,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,19),
(20,'冰霜巨龙',1200,60,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,20),
(21,'炎魔领主',1300,60,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,21),
(22,'暗影魔王',1500,60,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,22),
(23,'强盗头子',600,30,5,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,23),
(24,'狼人首领',900,45,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,24),
(25,'恶魔领主',1300,60,8,40,3,1,'Idle','Die',102,2.5,10,1.2,0,2,25);
CREATE TABLE Monster2 (ID INTEGER, Name TEXT, OriginalHp INTEGER, OriginalAtt INTEGER, OriginalDef INTEGER, Hp INTEGER, Att INTEGER, Def INTEGER, Idle TEXT, Die TEXT, Skill INTEGER, AttCD REAL, Exp INTEGER, lvValue REAL, "Drop" INTEGER, Boss INTEGER, UsePrefab INTEGER);
INSERT INTO Monster2 SELECT * FROM Monster ORDER BY rowid;

-- Equipment: every hero (Target 1..3) x EquipType (1 weapon, 2 armour, 3 accessory) x Quality 1..4; ID 1 = hero 1's
-- quality-1 weapon (floor 1's chest). EffectType = Addition: Attack 1, Defense 2, Life 3, Skill 4 (percent).
-- Exactly one of Attack/Defense/Life/Skill is positive. Des holds {0} and no \n. GetWay = floor after which it drops.
CREATE TABLE Equip (ID INTEGER, Quality INTEGER, Name TEXT, Des TEXT, EquipType INTEGER, EffectType INTEGER, LvValue REAL, Pic TEXT, GetWay INTEGER, Target INTEGER, Attack INTEGER, Defense INTEGER, Life INTEGER, Skill REAL);
INSERT INTO Equip VALUES
(1,1,'铁剑','攻击力+{0}',1,1,1.0,'equip01',1,1,5,0,0,0.0),
(2,2,'精钢剑','攻击力+{0}',1,1,2.0,'equip02',5,1,10,0,0,0.0),
(3,3,'破军之刃','攻击力+{0}',1,1,3.0,'equip03',20,1,20,0,0,0.0),
(4,4,'龙魂圣剑','攻击力+{0}',1,1,5.0,'equip04',50,1,35,0,0,0.0),
(5,1,'皮甲','防御力+{0}',2,2,0.5,'equip05',1,1,0,2,0,0.0),
(6,2,'锁子甲','防御力+{0}',2,2,1.0,'equip06',5,1,0,4,0,0.0),
(7,3,'守护战甲','生命值+{0}',2,3,30.0,'equip07',20,1,0,0,200,0.0),
(8,4,'龙鳞战甲','生命值+{0}',2,3,50.0,'equip08',50,1,0,0,350,0.0),
(9,1,'铜戒指','生命值+{0}',3,3,10.0,'equip09',1,1,0,0,50,0.0),
(10,2,'勇气护符','生命值+{0}',3,3,20.0,'equip10',5,1,0,0,100,0.0),
(11,3,'狂战士之戒','技能伤害+{0}',3,4,1.0,'equip11',20,1,0,0,0,10.0),
(12,4,'战神徽章','技能伤害+{0}',3,4,2.0,'equip12',50,1,0,0,0,20.0),
(13,1,'短弓','攻击力+{0}',1,1,1.0,'equip13',1,2,5,0,0,0.0),
(14,2,'猎弓','攻击力+{0}',1,1,2.0,'equip14',5,2,10,0,0,0.0),
(15,3,'疾风长弓','攻击力+{0}',1,1,3.0,'equip15',20,2,20,0,0,0.0),
(16,4,'星辰神弓','攻击力+{0}',1,1,5.0,'equip16',50,2,35,0,0,0.0),
(17,1,'布衣','防御力+{0}',2,2,0.5,'equip17',1,2,0,2,0,0.0),
(18,2,'猎人皮甲','防御力+{0}',2,2,1.0,'equip18',5,2,0,4,0,0.0),
(19,3,'游侠斗篷','生命值+{0}',2,3,30.0,'equip19',20,2,0,0,200,0.0),
(20,4,'风行者之衣','生命值+{0}',2,3,50.0,'equip20',50,2,0,0,350,0.0),
(21,1,'羽毛项链','生命值+{0}',3,3,10.0,'equip21',1,2,0,0,50,0.0),
(22,2,'鹰眼吊坠','生命值+{0}',3,3,20.0,'equip22',5,2,0,0,100,0.0),
(23,3,'追风指环','技能伤害+{0}',3,4,1.0,'equip23',20,2,0,0,0,10.0),
(24,4,'精灵之泪','技能伤害+{0}',3,4,2.0,'equip24',50,2,0,0,0,20.0),
(25,1,'木杖','攻击力+{0}',1,1,1.0,'equip25',1,3,5,0,0,0.0),
(26,2,'水晶法杖','攻击力+{0}',1,1,2.0,'equip26',5,3,10,0,0,0.0),
(27,3,'奥术权杖','攻击力+{0}',1,1,3.0,'equip27',20,3,20,0,0,0.0),
(28,4,'元素之杖','攻击力+{0}',1,1,5.0,'equip28',50,3,35,0,0,0.0),
(29,1,'学徒长袍','防御力+{0}',2,2,0.5,'equip29',1,3,0,2,0,0.0),
(30,2,'法师长袍','防御力+{0}',2,2,1.0,'equip30',5,3,0,4,0,0.0),
(31,3,'秘法法袍','生命值+{0}',2,3,30.0,'equip31',20,3,0,0,200,0.0),
(32,4,'大法师圣袍','生命值+{0}',2,3,50.0,'equip32',50,3,0,0,350,0.0),
(33,1,'魔法戒指','生命值+{0}',3,3,10.0,'equip33',1,3,0,0,50,0.0),
(34,2,'智慧项链','生命值+{0}',3,3,20.0,'equip34',5,3,0,0,100,0.0),
(35,3,'星辉宝石','技能伤害+{0}',3,4,1.0,'equip35',20,3,0,0,0,10.0),
(36,4,'贤者之石','技能伤害+{0}',3,4,2.0,'equip36',50,3,0,0,0,20.0);
CREATE TABLE Equip2 (ID INTEGER, Quality INTEGER, Name TEXT, Des TEXT, EquipType INTEGER, EffectType INTEGER, LvValue REAL, Pic TEXT, GetWay INTEGER, Target INTEGER, Attack INTEGER, Defense INTEGER, Life INTEGER, Skill REAL);
INSERT INTO Equip2 SELECT * FROM Equip ORDER BY rowid;

-- Floors 1..100 as ranges 'first,last' (only last is read; rows ascending; a floor uses the first row with last >= floor).
-- Floor 101+ wraps to 51..100. A boss (Boss = monster ID, Boss 2) comes on floor 1 and every 5th floor, i.e. the last
-- floor of each row. MonsterCount 'min,max' is fixed (min = max) so a resumed floor keeps its slots; ItemCount '1,1'
-- (at most one item flag per floor, so the item-slot draw always ends). Scene N loads world0N.
CREATE TABLE Floor (Floor TEXT, Monster TEXT, MonsterCount TEXT, ItemCount TEXT, EquipQuality TEXT, EquipRand TEXT, Scene INTEGER, Boss INTEGER);
INSERT INTO Floor VALUES
('1,1','1,2','5,5','1,1','1','100',1,16),
('2,5','1,2,3','5,5','1,1','1,2','80,20',1,17),
('6,10','1,2,3,4','5,5','1,1','1,2','80,20',1,16),
('11,15','1,2,3,4','6,6','1,1','1,2','70,30',1,17),
('16,20','2,3,4','6,6','1,1','1,2','60,40',1,16),
('21,25','1,2,3,4','6,6','1,1','1,2,3','50,35,15',1,17),
('26,30','2,3,4','6,6','1,1','1,2,3','50,35,15',1,16),
('31,35','5,6','6,6','1,1','1,2,3','50,35,15',2,18),
('36,40','5,6,7','6,6','1,1','1,2,3','45,35,20',2,19),
('41,45','5,6,7,8','7,7','1,1','1,2,3','45,35,20',2,18),
('46,50','5,6,7,8','7,7','1,1','1,2,3','40,35,25',2,19),
('51,55','5,6,7,8','7,7','1,1','1,2,3,4','30,35,25,10',2,18),
('56,60','6,7,8','7,7','1,1','1,2,3,4','30,35,25,10',2,19),
('61,65','9,10','7,7','1,1','1,2,3,4','30,35,25,10',3,20),
('66,70','9,10,11','7,7','1,1','1,2,3,4','25,35,28,12',3,21),
('71,75','9,10,11,12','8,8','1,1','1,2,3,4','25,35,28,12',3,20),
('76,80','9,10,11,12','8,8','1,1','1,2,3,4','20,35,30,15',3,21),
('81,85','9,10,11,12','8,8','1,1','2,3,4','40,40,20',3,20),
('86,90','9,10,11,12','8,8','1,1','2,3,4','40,40,20',3,21),
('91,95','9,10,11,12','8,8','1,1','2,3,4','35,40,25',3,20),
('96,100','9,10,11,12','8,8','1,1','2,3,4','30,40,30',3,22);
CREATE TABLE Floor2 (Floor TEXT, Monster TEXT, MonsterCount TEXT, ItemCount TEXT, EquipQuality TEXT, EquipRand TEXT, Scene INTEGER, Boss INTEGER);
INSERT INTO Floor2 SELECT * FROM Floor ORDER BY rowid;

-- Special stages (escort 护送小女孩 / defence 保护小男孩 share a row). Floors <= 25 use the first row with Floor >= floor;
-- above 25 the row index is a roll of 5..9 (rows 40..100). MonsterCount 'c1,c2' = groups before / after the little boss.
-- ItemCount 'min,max' in 1..3 = scrolls in the defence box. Level 1 easy x1.2, 2 normal x1.4, 3 hard x1.6.
-- LittleBoss = monster with Boss 1, Boss = monster with Boss 2. Gold = itempay gold spread over the kills.
CREATE TABLE FloorSpecial (Floor INTEGER, Monster TEXT, MonsterCount TEXT, ItemCount TEXT, EquipQuality TEXT, EquipRand TEXT, Scene INTEGER, Boss INTEGER, Gold INTEGER, LittleBoss INTEGER, Level INTEGER);
INSERT INTO FloorSpecial VALUES
(5,'1,2,3','3,2','1,1','2','100',1,23,800,13,1),
(10,'1,2,3,4','3,2','1,1','2','100',1,23,1000,13,1),
(15,'1,2,3,4','3,3','1,2','2,3','70,30',1,23,1200,13,2),
(20,'2,3,4','3,3','1,2','2,3','70,30',1,23,1500,13,2),
(25,'1,2,3,4','4,3','2,3','3','100',1,23,1800,13,3),
(40,'5,6,7,8','3,2','1,1','2','100',2,24,2000,14,1),
(55,'5,6,7,8','3,3','1,2','2,3','70,30',2,24,2500,14,2),
(70,'9,10,11,12','3,3','1,2','2,3','60,40',3,25,3000,15,2),
(85,'9,10,11,12','4,3','2,3','3,4','70,30',3,25,3500,15,3),
(100,'9,10,11,12','4,3','2,3','3,4','60,40',3,25,4000,15,3);

-- Boss talk: level = floor within a 50-floor block (50 for multiples of 50): 1, 5, 10 ... 50. Absent line = ''.
CREATE TABLE Dialogue (level INTEGER, boss0 TEXT, player0 TEXT, boss1 TEXT, player1 TEXT);
INSERT INTO Dialogue VALUES
(1,'哈哈哈，又来了几个不知死活的冒险者！','怪物们，准备受死吧！','就凭你们？来吧！','看剑！'),
(5,'站住！这片森林是我的领地！','让开，我们要继续前进！','',''),
(10,'我已经等你们很久了。','那就让你等到最后一刻吧！','口气不小！','一起上！'),
(15,'你们的冒险到此为止了！','这句话我们听过很多次了。','',''),
(20,'想要通过这里，先打败我！','正合我意！','',''),
(25,'愚蠢的人类，竟敢闯入我的地盘！','我们是来终结你的！','那就试试看吧！',''),
(30,'前面就是死亡之地，回头吧。','我们从不回头！','',''),
(35,'嘿嘿，新鲜的猎物送上门来了。','谁是猎物还不一定呢！','',''),
(40,'我的军团会把你们撕成碎片！','先过了你这关再说！','有意思！','大家小心！'),
(45,'没有人能活着离开这里。','我们会是第一个！','',''),
(50,'我是黑暗的主宰，跪下吧！','正义永远不会屈服！','那就在黑暗中毁灭吧！','为了光明，冲啊！');
-- NPC talk: level = NpcType (Protect 2, Defense 3, Wake 4, Chest 5, Attribute 6, ProtectTalk 7, DefenseTalk 8).
-- boss0 is the NPC/boss line; an absent line is '0'.
CREATE TABLE DialogueSpecial (level INTEGER, boss0 TEXT, player0 TEXT, boss1 TEXT, player1 TEXT);
INSERT INTO DialogueSpecial VALUES
(2,'勇士们，天快黑了，能护送我回家吗？','放心，包在我们身上！','路上有很多怪物，一定要小心哦。','0'),
(3,'救命！怪物要来抓我了，请保护我！','别怕，躲在我们身后！','0','0'),
(4,'我感受到你们体内沉睡的力量……','沉睡的力量？','让我帮你们唤醒它吧！','0'),
(5,'我这里有一个神秘宝箱，要看看吗？','好啊，让我们看看！','0','0'),
(6,'想变得更强吗？我可以帮助你们。','当然想！','0','0'),
(7,'想带走这个小女孩？先过我这关！','休想伤害她！','那就来吧！','0'),
(8,'把那个小男孩交出来！','做梦！','0','0');
-- Speech bubbles of ordinary monsters.
CREATE TABLE RandomTalk (Talk TEXT);
INSERT INTO RandomTalk VALUES
('嘿嘿，又有人来送死了！'),
('这里是我的地盘！'),
('你们打不过我的！'),
('好疼啊……'),
('兄弟们，一起上！'),
('人类，滚出去！'),
('我饿了……'),
('看招！'),
('今天的晚餐有着落了。'),
('别过来！');

-- Loading tips: tip = random line ('1' = no line), Description = text of picture TipN (row N).
-- Tips2 (itempay) needs 8 rows (Tip0..7), Tips 3 rows (Tip0..2).
CREATE TABLE Tips (tip TEXT, Description TEXT);
INSERT INTO Tips VALUES
('每隔几关会出现强大的BOSS，注意保持英雄的生命值。','战士：生命力和防御力出众，是队伍最坚实的前排。'),
('收集钻石可以招募新的英雄。','游侠：攻击迅速，擅长用箭雨打击敌人。'),
('学习被动技能可以永久提升英雄的属性。','法师：掌握治愈之光，能为全体英雄恢复生命。');
CREATE TABLE Tips2 (tip TEXT, Description TEXT);
INSERT INTO Tips2 VALUES
('每隔几关会出现强大的BOSS，注意保持英雄的生命值。','战士：生命力和防御力出众，是队伍最坚实的前排。'),
('按上键、下键或返回键可以打开菜单。','游侠：攻击迅速，擅长用箭雨打击敌人。'),
('学习被动技能可以永久提升英雄的属性。','法师：掌握治愈之光，能为全体英雄恢复生命。'),
('1','萌宠：上阵的萌宠会协助英雄战斗，并提供属性加成。'),
('击败BOSS后打开宝箱，有机会获得稀有装备。','装备：装备会自动生效，重复获得可以升级。'),
('炎爆术、眩晕术和圣盾术卷轴能在关键时刻扭转战局。','卷轴：炎爆术、眩晕术、圣盾术，危急时刻的好帮手。'),
('觉醒后的英雄拥有翅膀和更强的属性。','觉醒：消耗钻石觉醒英雄，大幅提升属性。'),
('完成关卡任务可以获得大量金币。','任务：每关都有任务，完成后获得金币奖励。');

-- Pets, PetIndex 1..5 in order (read as petInfoList[id-1]); pet 1 is free. Price in diamonds. UnlockLevel = highest
-- cleared floor needed (pet 1: 4, for the guide's pet step on floor 5). SkillType = Addition (Attack 1, Defense 2,
-- Life 3, Skill 4, AttSpeed 5), SkillNum = percent. Att + (lv-1)*AttPotential = attack; Exp = extra exp per level above 5.
CREATE TABLE Pet (PetIndex INTEGER, Att INTEGER, AttCD INTEGER, AttPotential INTEGER, Exp INTEGER, Price INTEGER, Name TEXT, UnlockLevel INTEGER, SkillNum INTEGER, SkillType INTEGER, SkillDes TEXT, Des TEXT, AttDes TEXT);
INSERT INTO Pet VALUES
(1,20,2,4,100,0,'火焰龙宝宝',4,5,1,'全体英雄攻击力提升5%','来自火山的小龙，最喜欢和英雄们一起冒险。','喷吐火球攻击敌人'),
(2,25,2,5,120,200,'冰晶狐',9,5,2,'全体英雄防御力提升5%','生活在雪山上的灵狐，浑身散发着寒气。','召唤冰锥攻击敌人'),
(3,30,3,6,140,300,'森林树灵',19,10,3,'全体英雄生命值提升10%','古老森林孕育的精灵，拥有旺盛的生命力。','用藤蔓抽打敌人'),
(4,35,2,7,160,400,'雷霆鹰',29,10,5,'全体英雄攻击速度提升10%','翱翔于雷云之间的神鹰，速度无人能及。','召唤闪电攻击敌人'),
(5,45,3,8,180,500,'圣光独角兽',49,10,4,'全体英雄技能伤害提升10%','传说中的圣兽，只会追随真正的勇者。','释放圣光冲击敌人');

-- Attribute shop (per hero, no cap): PriceType 0 gold, 1 diamonds.
CREATE TABLE AttributeShop (Attribute TEXT, Value INTEGER, PriceType INTEGER, Price INTEGER);
INSERT INTO AttributeShop VALUES
('att',5,0,800),
('def',2,1,10),
('life',50,0,500);

-- Ranking (local): Name/Score = floors, Name2/Score2 = kills; both sorted high to low.
CREATE TABLE Top (ID INTEGER, Name TEXT, Score INTEGER, Name2 TEXT, Score2 INTEGER);
INSERT INTO Top VALUES
(1,'风之子',320,'杀戮机器',26800),
(2,'龙骑士',298,'屠龙勇士',24100),
(3,'月光宝盒',275,'血色狂徒',21500),
(4,'无敌小旋风',251,'怪物克星',19200),
(5,'夜行者',230,'钢铁之心',17000),
(6,'剑圣',212,'暴风战神',15100),
(7,'小飞侠',195,'黑暗骑士',13300),
(8,'暴走萝莉',180,'猎魔人',11800),
(9,'铁血战神',166,'天下无双',10400),
(10,'冰雪女王',150,'无影剑',9100),
(11,'烈焰狂刀',138,'霸王枪',8000),
(12,'神秘旅人',125,'炎之魔女',7000),
(13,'快乐小熊',113,'千军破',6100),
(14,'天空之城',101,'刀锋舞者',5300),
(15,'孤独剑客',90,'雷霆之怒',4600),
(16,'大魔导师',80,'寒冰射手',3900),
(17,'闪电侠客',71,'狂战士',3300),
(18,'暗夜精灵',62,'圣光守卫',2800),
(19,'狂野猎人',54,'末日审判',2300),
(20,'星辰大海',47,'破晓之光',1900),
(21,'萌萌哒',40,'幽灵刺客',1500),
(22,'疾风剑豪',34,'沙漠之鹰',1200),
(23,'不败传说',28,'铁拳无敌',950),
(24,'草莓大福',23,'森林守护者',720),
(25,'逍遥游',18,'风暴之眼',530),
(26,'战无不胜',14,'银色月光',380),
(27,'勇往直前',10,'咆哮熊猫',250),
(28,'小小冒险家',7,'披风少年',150),
(29,'追梦人',5,'新手村长',80),
(30,'路人甲',3,'打酱油的',20);

-- Random names: Name01 + Name02. WrongName: banned substrings (never empty).
CREATE TABLE Name (Name01 TEXT, Name02 TEXT);
INSERT INTO Name VALUES
('勇敢的','战士'),
('快乐的','游侠'),
('无敌的','法师'),
('神秘的','小猫'),
('愤怒的','骑士'),
('迷糊的','猎人'),
('闪耀的','剑客'),
('沉默的','熊猫'),
('疾风','勇者'),
('烈焰','旅人'),
('寒冰','少年'),
('雷霆','公主');
CREATE TABLE WrongName (Name TEXT);
INSERT INTO WrongName VALUES
('管理员'),
('系统'),
('客服'),
('官方'),
('GM'),
('fuck'),
('shit'),
('傻逼'),
('操你'),
('他妈');

COMMIT;
