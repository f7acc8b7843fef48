/*
 * Checks the data model that game and server share, without running the game. PlayerProgress goes
 * through Serializer with its serializing and deserialized hooks. RpcMessage is encoded in both
 * directions as JSON, gzip and AES, with a separate key for each side. CustomizationShopItems
 * keeps equipment per character, and AddConsumable works by item type. Each test builds its
 * objects by hand, so none depends on saved state.
 */
using System.Collections.Generic;
using FatalFight;
using UniversalLib;
using UniversalLib.Messages;
using Xunit;

namespace Game.Tests
{
    public class SharedDataModelTests
    {
        /// <summary>
        /// Key that undoes what RpcMessageUtility.Serialize produces on the client side.
        /// </summary>
        private const string ClientKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Key used here to encrypt an answer the way RpcMessageUtility.Deserialize expects to read
        /// it.
        /// </summary>
        private const string ServerKey = "";

        [Fact]
        public void ProgressSurvivesSerializerRoundTrip()
        {
            var progress = new PlayerProgress("player");
            // Consumables are encrypted before use. Before serializing they are decrypted and
            // OnSerializing runs; after loading, OnDeserialized and encryption run again. The
            // round trip below keeps that order.
            progress.TryEncryptConsumables();
            progress.GoldAmount = 120;
            progress.LivesCount = 4;
            progress.AddConsumable(ConsumableType.HammerBooster, 2);
            progress.CustomizeationShopItems.PurchasedItems.Add(IngameCurrencyPurchase.Helmet_1);
            progress.CustomizeationShopItems.SetItem(ItemType.Body_Acessories, IngameCurrencyPurchase.Helmet_1);
            // The first boolean comes back as FirstTimeRewardGiven.
            progress.Progress["ep1_level_3"] = new LevelProgressData("ep1_level_3", 900, true, false);

            progress.TryDecryptConsumables();
            progress.OnSerializing();
            var loaded = Serializer.DeserializeBytes<PlayerProgress>(Serializer.SerializeToBytes(progress));
            loaded.OnDeserialized();
            loaded.TryEncryptConsumables();

            Assert.Equal(120, loaded.GoldAmount);
            // LivesCount set above is read back as the Live consumable, so both name one stored
            // value.
            Assert.Equal(4, loaded.GetConsumable(ConsumableType.Live));
            Assert.Equal(2, loaded.GetConsumable(ConsumableType.HammerBooster));
            Assert.Contains(IngameCurrencyPurchase.Helmet_1, loaded.CustomizeationShopItems.PurchasedItems);
            Assert.Equal(IngameCurrencyPurchase.Helmet_1, loaded.CustomizeationShopItems.GetItem(ItemType.Body_Acessories));
            Assert.Equal(900, loaded.Progress["ep1_level_3"].Score);
            Assert.True(loaded.Progress["ep1_level_3"].FirstTimeRewardGiven);
        }

        [Fact]
        public void ClientMessageDecodesWithServerSideKey()
        {
            var progress = new PlayerProgress("player");
            progress.SilverAmount = 30;
            var message = new RpcMessage { DeviceId = "device" };
            message.RpcCalls.Add(new RpcCall("SyncPlayerProgress", null, new object[] { progress, ProgressHandling.UseBackupProgress }));

            byte[] encoded = RpcMessageUtility.Serialize(message);
            // Undoes the client encoding step by step: AES decryption with the client key, then
            // gunzip, leaving the JSON that Serializer reads.
            byte[] json = UniversalLib.Utils.DecompressGzip(AesEncryptor.DecryptBytesCS(encoded, ClientKey));
            var received = Serializer.DeserializeBytes<RpcMessage>(json);

            Assert.Equal("device", received.DeviceId);
            // The call ID survives the trip, so an answer can be matched to its call.
            Assert.Equal(message.RpcCalls[0].ID, received.RpcCalls[0].ID);
            Assert.Equal("SyncPlayerProgress", received.RpcCalls[0].FunctionName);
            Assert.Equal(30, ((PlayerProgress) received.RpcCalls[0].Args[0]).SilverAmount);
        }

        [Fact]
        public void ServerAnswerEncodedWithServerKeyDecodesOnClient()
        {
            var answer = new RpcMessage();
            answer.RpcResponses.Add(new RpcMessage.RpcResponse
            {
                CallID = "call-1",
                Result = new RpcMessage.CallResult { Arg = new FriendAwards { GoldReceived = 15, LastFriendIconsUrls = new[] { "icon" } } }
            });

            byte[] json = Serializer.SerializeToBytes(answer);
            // Builds a server answer in the reverse order, JSON then gzip then AES, which
            // Deserialize must undo.
            byte[] encoded = AesEncryptor.EncryptBytesCS(UniversalLib.Utils.CompressGzip(json), ServerKey);
            RpcMessage received = RpcMessageUtility.Deserialize(encoded);

            RpcMessage.RpcResponse response = Assert.Single(received.RpcResponses);
            Assert.Equal("call-1", response.CallID);
            // The result's Arg keeps its FriendAwards type through the trip, not only its fields.
            Assert.Equal(15, ((FriendAwards) response.Result.Arg).GoldReceived);
        }

        [Fact]
        public void SwitchingCharacterKeepsEachCharactersItems()
        {
            var items = new CustomizationShopItems();
            items.SetItem(ItemType.Hat, IngameCurrencyPurchase.Helmet_1);

            // Choosing a character switches the equipped set: the Hat worn before any character is
            // no longer seen while the girl is current.
            items.SetItem(ItemType.Character, IngameCurrencyPurchase.Purchase_Character_Girl);
            items.SetItem(ItemType.Body, IngameCurrencyPurchase.Body_17);
            Assert.Null(items.GetItem(ItemType.Hat));

            // Back to Monk, the Hat returns and the girl's Body does not. The girl's Body stays in
            // her own entry in EquipedCharacterItems.
            items.SetItem(ItemType.Character, IngameCurrencyPurchase.Monk);
            Assert.Equal(IngameCurrencyPurchase.Helmet_1, items.EquipedItems[ItemType.Hat]);
            Assert.False(items.EquipedItems.ContainsKey(ItemType.Body));
            Assert.Equal(IngameCurrencyPurchase.Body_17, items.EquipedCharacterItems[IngameCurrencyPurchase.Purchase_Character_Girl][ItemType.Body]);
        }

        [Fact]
        public void AddConsumableByItemTypeAddsToTheConsumableItStandsFor()
        {
            var progress = new PlayerProgress();
            progress.TryEncryptConsumables();

            // Gold goes to GoldAmount, Coin to SilverAmount and Lives to LivesCount. Stamina goes
            // to ExtraStaminaAmount, not StaminaAmount.
            progress.AddConsumable(ItemType.IngamePurchaseGold, 10);
            progress.AddConsumable(ItemType.Coin, 7);
            progress.AddConsumable(ItemType.Lives, 2);
            progress.AddConsumable(ItemType.Stamina, 3);
            // Hat stands for no consumable; the exact amounts checked below show it added to none
            // of them.
            progress.AddConsumable(ItemType.Hat, 5);

            Assert.Equal(10, progress.GoldAmount);
            Assert.Equal(7, progress.SilverAmount);
            Assert.Equal(2, progress.LivesCount);
            Assert.Equal(3, progress.ExtraStaminaAmount);
            Assert.Equal(0, progress.StaminaAmount);
        }
    }
}
